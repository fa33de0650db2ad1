/*
 * Removes an NCR and the data linked to it. ValidateRemoveNCR reads the NCR's status, creator and
 * approver and decides whether the current user (moBaton.iUserId) may remove it. RemoveNCR calls
 * that check, then reads the header, task, responder, watcher and attachment data, builds
 * notification mail lists, and runs one batch of delete statements. After the batch it logs the
 * removal, marks the NCR number deleted, deletes attachment files and starts the mail send. Both
 * methods report problems by adding messages to moBaton.Messages, and return -1 cast to ReturnCode
 * unless they reach SUCCESS.
 */
using System;
using System.Security.Claims;
using System.Collections.Generic;
using Wrench_Shared;
using Wrench_Utilities;
using System.Data;
using System.Data.SqlClient;
using Microsoft.Win32;
using System.Linq;
using static Wrench_Shared.CEnumerator.DefectManagement;
using static Wrench_Shared.CEnumerator.DBManager;
using Wrench_Radar;
using System.Web.Security;
using static Wrench_Shared.CEnumerator.Modules;
using System.Web.UI.WebControls;
using Wrench_DataContract.Utilities;
using Newtonsoft.Json;
using static Wrench_Shared.CEnumerator;
using System.Security.AccessControl;
using Wrench_MessageBank;
using Wrench_DataContract.Mail;
using Wrench_SQLBank;
using Wrench_DataContract;
using System.Web.Profile;
using System.Threading.Tasks;
using System.Web;
using SQL = Wrench_DataContract.Utilities.SQL;

namespace PelvaNix
{
    public partial class CDefectManagement
    {
        /// <summary>
        /// Decides whether the current user may remove the NCR. On a Pending NCR either the
        /// approver or the creator may remove it; in any other status only the approver may. For
        /// example, with approver 7, creator 12 and user 12, a Pending NCR passes but an NCR in
        /// another status adds NCRRemoveNotValid and returns -1.
        /// </summary>
        public CEnumerator.ReturnCode ValidateRemoveNCR(Wrench_DataContract.DefectManagement.NCRList oNCRList)
        {
            // Stays -1 on every failure path and becomes SUCCESS only when the permission check
            // passes.
            int miReturnCode = -1;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> moParam = null;
            CUtility oUtility = new CUtility(ref moBaton);
            DataSetMapper dsMap = new DataSetMapper();
            bool mbValidate = true;
            List<string> ConfigValues = null;
            DataSet moDsValidate = null;
            // Both ids start at -1, but Int32.TryParse below always assigns its out value, so an
            // empty or unparsable column leaves them at 0, not -1.
            int iApproverId = -1;
            int iCreatedById = -1;

            try
            {
                ///Initialize the objects
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);
                oDBManager = new CDBManager(ref moBaton);
                CTools oTools = new CTools(ref moBaton);

                ////Validate the input containers
                if (oNCRList == null)
                {
                    // A null list returns straight away. The finally block still runs, so the END
                    // diagnosis is recorded on this early return too.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTMANAGEMENT, (int)CEnumerator.DefectManagement.Diagnosis.InvalidInputContainers), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                    return (CEnumerator.ReturnCode)miReturnCode;
                }

                ConfigValues = new List<string>();
                // Reads NCR_ID.Value, so a header without an NCR_ID throws here and ends in the
                // RunTimeException message from the catch block.
                ConfigValues.Add(oNCRList.nCRHeader.NCR_ID.Value.ToString());

                moDsValidate = new DataSet();
                // Only the four columns the permission check needs are kept from the header query.
                moDsValidate = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(DEFECTMANAGEMENT, (int)CEnumerator.DefectManagement.GetNCRHeaderDetails, ConfigValues), "NCR_STATUS,CREATED_BY,APPROVER,NCR_TYPE_ID"));

                // A missing header means the NCR id matched nothing, which is reported as
                // NCRNotFound rather than a permission failure.
                if (moDsValidate == null || moDsValidate.Tables.Count < 1 || moDsValidate.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTMANAGEMENT, (int)CEnumerator.DefectManagement.Diagnosis.NCRNotFound), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                    return (CEnumerator.ReturnCode)miReturnCode;
                }

                Int32.TryParse(moDsValidate.Tables[0].Rows[0]["APPROVER"].ToString(), out iApproverId);
                Int32.TryParse(moDsValidate.Tables[0].Rows[0]["CREATED_BY"].ToString(), out iCreatedById);

                // Convert.ToInt32 throws on a DBNull status, and that exception is reported
                // through the catch block with -1 returned.
                if (Convert.ToInt32(moDsValidate.Tables[0].Rows[0]["NCR_STATUS"]) == (int)CEnumerator.DefectManagement.NCRStatus.Pending)
                {
                    if (iApproverId != moBaton.iUserId && iCreatedById != moBaton.iUserId)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTMANAGEMENT, (int)CEnumerator.DefectManagement.Diagnosis.NCRRemoveNotValid), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                        mbValidate = false;
                    }
                }
                else if (iApproverId != moBaton.iUserId)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTMANAGEMENT, (int)CEnumerator.DefectManagement.Diagnosis.NCRRemoveNotValid), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                    mbValidate = false;
                }

                // mbValidate only records whether an error message was added; the return code is
                // the actual result checked by callers.
                if (mbValidate)
                {
                    miReturnCode = (int)CEnumerator.ReturnCode.SUCCESS;
                }
            }

            catch (Exception oException)
            {
                // The exception text is passed as the single parameter of the RunTimeException
                // message, and miReturnCode keeps whatever value it had, which here is still -1.
                moParam = new List<string>();
                moParam.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTMANAGEMENT, (int)CEnumerator.DefectManagement.Diagnosis.RunTimeException, moParam, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
            }

            finally
            {
                // Runs on every exit, including the early returns inside the try block.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiag = null;
                oDBManager = null;
                moParam = null;
            }

            return (CEnumerator.ReturnCode)miReturnCode;
        }


        /// <summary>
        /// Deletes an NCR after ValidateRemoveNCR allows it. The NCR type, attachment file ids and
        /// mail recipients are all read before the delete batch runs, because those rows are part
        /// of what the batch deletes. After a successful batch it logs the removal, frees the NCR
        /// number, deletes the stored attachment files and sends notifications on a background
        /// task.
        /// </summary>
        public CEnumerator.ReturnCode RemoveNCR(Wrench_DataContract.DefectManagement.NCRList oNCRList)
        {
            int miReturnCode = -1;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> moParam = null;
            CDocument oDocument = null;
            List<string> ConfigValues = null;
            List<string> moSqlGetList = null;
            DataSet moDsUpdate = null;
            DataSet moDsValidate = null;
            DataRow moDataRow = null;
            DataSet moDsAttachments = null;
            Int32 miNCRType = -1;
            DataSet oFileDataSet = null;
            string msNCRNumber = string.Empty;
            MailList oMailList = null;
            MailRequest oMailRequest = null;
            DataSet oDsMailDetails = null;
            CMail oMailThread = null;
            // Numbers the MailList entries built below: 1 for the first list built and 2 for the
            // next.
            Int32 miProcessCount = 1;
            Int32 miApproverId = 0;
            // This starting value is always overwritten, because the TryParse of NCR_STATUS below
            // assigns 0 when the value does not parse.
            Int32 miStatus = (int)CEnumerator.DefectManagement.NCRStatus.Pending;

            // Set whenever any recipient is added to either mail list; it decides whether
            // FrameMailStructure is called.
            bool mbIsMailBodyCreated = false;
            try
            {
                ///Initialize the objects
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);
                oDBManager = new CDBManager(ref moBaton);
                CTools oTools = new CTools(ref moBaton);
                oDocument = new CDocument(ref moBaton);
                oMailThread = new CMail(ref moBaton);

                ////Validate the input containers
                if (oNCRList == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTMANAGEMENT, (int)CEnumerator.DefectManagement.Diagnosis.InvalidInputContainers), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                    return (CEnumerator.ReturnCode)miReturnCode;
                }

                // The rest of the method runs only when ValidateRemoveNCR does not return FAILURE;
                // the permission messages it adds stay in moBaton.Messages.
                if (ValidateRemoveNCR(oNCRList) == CEnumerator.ReturnCode.FAILURE)
                {
                    return (CEnumerator.ReturnCode)miReturnCode;
                }

                /*Get Details for SQL Delete*/
                ConfigValues = new List<string>();
                ConfigValues.Add(oNCRList.nCRHeader.NCR_ID.ToString());

                // This header query gets its parameters from the SQL object's Parameter list,
                // while the three queries below are built with the values already in place.
                string msSql = CSQLManager.GetSQL(DEFECTMANAGEMENT, (int)CEnumerator.DefectManagement.GetNCRHeaderDetails);
                List<SQL> oSqlList = new List<SQL>
                {
                    new SQL()
                    {
                        // Parameter holds a reference to ConfigValues, so the empty string added
                        // to that list next is part of this query's parameters as well.
                        Query = msSql,
                        Parameter = ConfigValues
                    }
                };
                ConfigValues.Add("");

                // The result tables follow this order: 0 header, 1 task, 2 responder, 3 watcher.
                // The mail logic below depends on these indexes.
                oSqlList.Add(new SQL() { Query = CSQLManager.GetSQL(DEFECTMANAGEMENT, (int)CEnumerator.DefectManagement.GetNCRMyTaskDetails, ConfigValues) });
                oSqlList.Add(new SQL() { Query = CSQLManager.GetSQL(DEFECTMANAGEMENT, (int)CEnumerator.DefectManagement.GetNCRResponderDetails, ConfigValues) });
                oSqlList.Add(new SQL() { Query = CSQLManager.GetSQL(DEFECTMANAGEMENT, (int)CEnumerator.DefectManagement.GetNCRWatcherDetails, ConfigValues) });
                moDsValidate = new DataSet();
                moDsValidate = oDBManager.GetData(oSqlList);

                // Only the header table is checked for rows; the task, responder and watcher
                // tables may be empty.
                if (moDsValidate == null || moDsValidate.Tables.Count<1 || moDsValidate.Tables[0].Rows.Count<1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTMANAGEMENT, (int)CEnumerator.DefectManagement.Diagnosis.NCRNotFound), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                    return (CEnumerator.ReturnCode)miReturnCode;
                }
                else
                {
                    // The NCR_DESCRIPTION value serves as the NCR number in the log text and in
                    // MarkDeletedNumbers.
                    msNCRNumber = moDsValidate.Tables[0].Rows[0]["NCR_DESCRIPTION"].ToString();
                }

                Int32.TryParse(moDsValidate.Tables[0].Rows[0]["NCR_STATUS"].ToString(), out miStatus);

                ConfigValues = new List<string>();
                ConfigValues.Add(oNCRList.nCRHeader.NCR_ID.Value.ToString());

                /* Get details for attachment file deletion*/
                moSqlGetList = new List<string>();
                moDsAttachments = new DataSet();
                // Attachment and response-attachment file ids are read now, while the rows still
                // exist; the file deletion after the batch works from these ids.
                moSqlGetList.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(DEFECTMANAGEMENT,(int)CEnumerator.DefectManagement.GetNCRAttachmentDetails, ConfigValues), "FILE_ID"));
                moSqlGetList.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(DEFECTMANAGEMENT, (int)CEnumerator.DefectManagement.GetNCRResponseAttachmentDetails, ConfigValues), "FILE_ID"));
                moDsAttachments = oDBManager.GetData(moSqlGetList);

                oFileDataSet = new DataSet();

                CSQLManager.MakeParm(ref oFileDataSet, "NCR_ID", CEnumerator.DBManager.DataTypes.INT32, oNCRList.nCRHeader.NCR_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                // The NCR type is fetched before the deletes for the same reason. It picks the
                // notification type below and the log text later.
                oDBManager.GetFieldValue<int>("NCR_HDR", "NCR_TYPE_ID", ref miNCRType, oFileDataSet);

                ConfigValues = new List<string>();
                ConfigValues.Add(oNCRList.nCRHeader.NCR_ID.Value.ToString());
                // From here the delete statements are appended to the same list that already holds
                // the two attachment queries, and the whole list is passed to ExecuteSQL.
                moSqlGetList.Add(CSQLManager.GetSQL(DEFECTMANAGEMENT, (int)CEnumerator.DefectManagement.DeleteNCRHdrExt, ConfigValues));
                moSqlGetList.Add(CSQLManager.GetSQL(DEFECTMANAGEMENT, (int)CEnumerator.DefectManagement.DeleteNCRHdr, ConfigValues));
                moSqlGetList.Add(CSQLManager.GetSQL(DEFECTMANAGEMENT, (int)CEnumerator.DefectManagement.DeleteNCRDet, ConfigValues));
                moSqlGetList.Add(CSQLManager.GetSQL(DEFECTMANAGEMENT, (int)CEnumerator.DefectManagement.DeleteNCRAttachment, ConfigValues));
                moSqlGetList.Add(CSQLManager.GetSQL(DEFECTMANAGEMENT, (int)CEnumerator.DefectManagement.DeleteNCRResponseAttachment, ConfigValues));
                moSqlGetList.Add(CSQLManager.GetSQL(DEFECTMANAGEMENT, (int)CEnumerator.DefectManagement.DeleteNCRWatcher, ConfigValues));
                moSqlGetList.Add(CSQLManager.GetSQL(DEFECTMANAGEMENT, (int)CEnumerator.DefectManagement.DeleteNCRExtention, ConfigValues));
                moSqlGetList.Add(CSQLManager.GetSQL(DEFECTMANAGEMENT, (int)CEnumerator.DefectManagement.ClearParentNCRReference, ConfigValues));
                // The last two statements get a second parameter, the notification type: Quality
                // NCRs use InternalQualityNCR and every other type uses SafetyNCR.
                ConfigValues.Add(miNCRType == (int)CEnumerator.DefectManagement.NCRTypes.Quality ? ((int)CEnumerator.NotificationTypes.InternalQualityNCR).ToString() : ((int)CEnumerator.NotificationTypes.SafetyNCR).ToString());
                moSqlGetList.Add(CSQLManager.GetSQL(DEFECTMANAGEMENT, (int)CEnumerator.DefectManagement.DeleteMyListForDefMgmt, ConfigValues));
                moSqlGetList.Add(CSQLManager.GetSQL(DEFECTMANAGEMENT, (int)CEnumerator.DefectManagement.DeleteMyTaskForNotificationDefMgmt, ConfigValues));

                ////Frame the email Object 

                oMailRequest = new MailRequest();
                oMailRequest.mailList = new List<MailList>();

                ///For each approver in the list, new MailList object is set to the MailRequest object.
                if (moDsValidate.Tables[2].Rows.Count > 0 || moDsValidate.Tables[3].Rows.Count > 0 || moDsValidate.Tables[0].Rows[0]["APPROVER"].ToString().Length > 0)
                {
                    oMailList = new MailList();
                    oMailList.PROCESS_ID = miProcessCount;
                    oMailList.mailHeader = new MailHeader()
                    {
                        OBJECT_ID = new List<Int32>() { oNCRList.nCRHeader.NCR_ID.Value },
                        OPERATION_ID = (Int32)Wrench_Shared.CEnumerator.Notification.TileList.NCR,
                        SUB_OPERATION_ID = (Int32)CEnumerator.DefectManagement.NCRNotificationSubTypes.DeleteNCR,
                        EXT_MAIL_TYPE = (int)CEnumerator.Mail.Types.NOTIFICATION,
                        CONTENT_TYPE = (int)CEnumerator.DefectManagement.Documents.HTML_Template
                    };

                    oMailList.mailInternalUsers = new List<MailInternalUser>();
                    // Only a Pending NCR whose NOTIFICATION_STATUS is 1 and whose approver parses
                    // to a positive id notifies the approver here. The && short-circuits, so
                    // NOTIFICATION_STATUS is read only for Pending NCRs.
                    if (miStatus == (int)CEnumerator.DefectManagement.NCRStatus.Pending && Convert.ToInt32(moDsValidate.Tables[0].Rows[0]["NOTIFICATION_STATUS"]) == 1 && Int32.TryParse(moDsValidate.Tables[0].Rows[0]["APPROVER"].ToString(), out miApproverId) && miApproverId > 0)
                    {
                        oMailList.mailInternalUsers.Add(new MailInternalUser()
                        {
                            USER_ID = Convert.ToInt32(moDsValidate.Tables[0].Rows[0]["APPROVER"]),
                            MAIL_MODE = (int)CEnumerator.HRM.MailConfig.PRIMARY
                        });

                        mbIsMailBodyCreated = true;
                    }
                    // Pending and Closed add no further recipients. Any other status notifies the
                    // approver and every responder and watcher, so an NCR in such a status with 2
                    // responders and 3 watchers gets up to 6 recipients.
                    switch (miStatus)
                    {
                        case (int)CEnumerator.DefectManagement.NCRStatus.Pending:
                            break;
                        case (int)CEnumerator.DefectManagement.NCRStatus.Closed:
                            break;

                        default:
                            if (Convert.ToInt32(moDsValidate.Tables[0].Rows[0]["APPROVER"]) > 0)
                            {
                                oMailList.mailInternalUsers.Add(new MailInternalUser()
                                {
                                    USER_ID = Convert.ToInt32(moDsValidate.Tables[0].Rows[0]["APPROVER"]),
                                    MAIL_MODE = (int)CEnumerator.HRM.MailConfig.PRIMARY
                                });

                                mbIsMailBodyCreated = true;
                            }
                            if (moDsValidate.Tables[2].Rows.Count > 0)
                            {
                                // Each responder row becomes one PRIMARY recipient. Field<Int32>
                                // expects USER_ID to be a non-null integer.
                                var oColl = moDsValidate.Tables[2].AsEnumerable().Select(row => new MailInternalUser()
                                {
                                    USER_ID = row.Field<Int32>("USER_ID"),
                                    MAIL_MODE = (int)CEnumerator.HRM.MailConfig.PRIMARY
                                }).ToList();

                                oMailList.mailInternalUsers.AddRange(oColl);
                                mbIsMailBodyCreated = true;
                            }

                            if (moDsValidate.Tables[3].Rows.Count > 0)
                            {
                                var oColl = moDsValidate.Tables[3].AsEnumerable().Select(row => new MailInternalUser()
                                {
                                    USER_ID = row.Field<Int32>("USER_ID"),
                                    MAIL_MODE = (int)CEnumerator.HRM.MailConfig.PRIMARY
                                }).ToList();

                                oMailList.mailInternalUsers.AddRange(oColl);
                                mbIsMailBodyCreated = true;
                            }
                            break;
                    }

                    ///oMailList is added to the MailRequest only if has approvers/watchers sent from client
                    if (oMailList.mailInternalUsers != null && oMailList.mailInternalUsers.Count() > 0)
                    {
                        oMailRequest.mailList.Add(oMailList);
                    }
                    miProcessCount++;
                }

                ///for creator
                if (moDsValidate.Tables[1].Rows.Count > 0 || moDsValidate.Tables[0].Rows[0]["CREATED_BY"].ToString().Length > 0)
                {
                    oMailList = new MailList();
                    oMailList.PROCESS_ID = miProcessCount;
                    oMailList.mailHeader = new MailHeader()
                    {
                        OBJECT_ID = new List<Int32>() { oNCRList.nCRHeader.NCR_ID.Value },
                        OPERATION_ID = (Int32)Wrench_Shared.CEnumerator.Notification.TileList.NCR,
                        SUB_OPERATION_ID = (Int32)CEnumerator.DefectManagement.NCRNotificationSubTypes.DeleteNCRMyTask,
                        EXT_MAIL_TYPE = (int)CEnumerator.Mail.Types.NOTIFICATION,
                        CONTENT_TYPE = (int)CEnumerator.DefectManagement.Documents.HTML_Template
                    };
                    oMailList.mailInternalUsers = new List<MailInternalUser>();
                    if (moDsValidate.Tables[1].Rows.Count > 0)
                    {
                        var oColl = moDsValidate.Tables[1].AsEnumerable().Select(row => new MailInternalUser()
                        {
                            USER_ID = row.Field<Int32>("USER_ID"),
                            MAIL_MODE = (int)CEnumerator.HRM.MailConfig.PRIMARY
                        }).ToList();

                        oMailList.mailInternalUsers.AddRange(oColl);

                        mbIsMailBodyCreated = true;
                    }

                    // Convert.ToInt32 throws on a DBNull CREATED_BY, and that exception is handled
                    // by the catch block.
                    if (Convert.ToInt32(moDsValidate.Tables[0].Rows[0]["CREATED_BY"]) > 0)
                    {
                        oMailList.mailInternalUsers.Add(new MailInternalUser()
                        {
                            USER_ID = Convert.ToInt32(moDsValidate.Tables[0].Rows[0]["CREATED_BY"]),
                            MAIL_MODE = (int)CEnumerator.HRM.MailConfig.PRIMARY
                        });
                        mbIsMailBodyCreated = true;
                    }

                    oMailRequest.mailList.Add(oMailList);
                    miProcessCount++;
                }
                oDsMailDetails = new DataSet();

                ////Create email body and frame to mail structure.
                if (mbIsMailBodyCreated)
                {
                    // The mail structure is framed into oDsMailDetails before the delete batch
                    // runs; sending waits until after the deletes and file removal.
                    oMailThread.FrameMailStructure(oMailRequest, ref oDsMailDetails);
                }
                /// Mail Structure of Notification Object - End

                ////Execute SQL
                if (moSqlGetList.Count > 0 && oDBManager.ExecuteSQL(moSqlGetList) == CEnumerator.ReturnCode.FAILURE)
                {
                    return (CEnumerator.ReturnCode)miReturnCode;
                }
                string msLogEvent = "NonConformance Quality '" + msNCRNumber + "' has been removed.";
                // Only the Quality and Safety types are logged; any other NCR type is deleted
                // without a log entry.
                if (miNCRType == (int)CEnumerator.DefectManagement.NCRTypes.Quality)
                {
                    LogOperation(CEnumerator.DefectManagement.Operations.REMOVE, msLogEvent, oNCRList.nCRHeader.NCR_ID.Value, (int)CEnumerator.Actuals.NumberGenerationTypes.NonConformanceQualitySafety);
                }
                else if (miNCRType == (int)CEnumerator.DefectManagement.NCRTypes.Safety)
                {
                    msLogEvent = "NonConformance Safety '" + msNCRNumber + "' has been removed.";
                    LogOperation(CEnumerator.DefectManagement.Operations.REMOVE, msLogEvent, oNCRList.nCRHeader.NCR_ID.Value, (int)CEnumerator.Actuals.NumberGenerationTypes.NonConformanceQualitySafety);
                }

                // SUCCESS is set before the number and file steps, so a failed file deletion,
                // which returns early below, still reports SUCCESS. An exception in these later
                // steps also leaves SUCCESS in place.
                miReturnCode = (int)CEnumerator.ReturnCode.SUCCESS;

                ///Delete allocated NCR number
                CNumberGenerator oNumberGenerator = new CNumberGenerator(ref moBaton);
                // Frees the NCR number so it is recorded as deleted under the
                // NonConformanceQualitySafety number type.
                oNumberGenerator.MarkDeletedNumbers(msNCRNumber, (int)CEnumerator.Actuals.NumberGenerationTypes.NonConformanceQualitySafety);

                /* NCR Attachment Delete */
                moDsUpdate = oDocument.GetSchemaDeleteFile();
                if (moDsAttachments != null && moDsAttachments.Tables.Count > 0 && moDsAttachments.Tables[0].Rows.Count > 0)
                {
                    // Header attachments get PROCESS_ID values 1 to n, where n is the number of
                    // header attachments.
                    for (int iCount = 0; iCount < moDsAttachments.Tables[0].Rows.Count; iCount++)
                    {
                        moDataRow = null;
                        moDataRow = moDsUpdate.Tables["INPUT_MAIN"].NewRow();
                        moDataRow["PROCESS_ID"] = (iCount + 1);
                        moDataRow["FILE_ID"] = moDsAttachments.Tables[0].Rows[iCount]["FILE_ID"].ToString();
                        moDsUpdate.Tables["INPUT_MAIN"].Rows.Add(moDataRow);
                        moDsUpdate.AcceptChanges();
                    }
                }
                if (moDsAttachments != null && moDsAttachments.Tables.Count > 0 && moDsAttachments.Tables[1].Rows.Count > 0)
                {
                    for (int iCount = 0; iCount < moDsAttachments.Tables[1].Rows.Count; iCount++)
                    {
                        moDataRow = null;
                        moDataRow = moDsUpdate.Tables["INPUT_MAIN"].NewRow();
                        // Response attachments continue after the header attachments. With 2
                        // header and 3 response attachments, the IDs are 1, 2, then 3, 4, 5.
                        moDataRow["PROCESS_ID"] = (moDsAttachments.Tables[0].Rows.Count + (iCount + 1));
                        moDataRow["FILE_ID"] = moDsAttachments.Tables[1].Rows[iCount]["FILE_ID"].ToString();
                        moDsUpdate.Tables["INPUT_MAIN"].Rows.Add(moDataRow);
                        moDsUpdate.AcceptChanges();
                    }
                }
                // DeleteFile is called only when at least one row was queued, and any result other
                // than SUCCESS ends the method here.
                if (moDsUpdate.Tables.Count > 0 && moDsUpdate.Tables[0].Rows.Count > 0 && oDocument.DeleteFile(moDsUpdate) != CEnumerator.ReturnCode.SUCCESS)
                {
                    return (CEnumerator.ReturnCode)miReturnCode;
                }

                ////Send Email to all approvers and watchers with notification 
                if(oDsMailDetails != null && oDsMailDetails.Tables.Count > 0 && oDsMailDetails.Tables[0].Rows.Count > 0)
                {
                    CUtility objCutility = new CUtility(ref moBaton);
                    // The background task gets its own CMail built on a copy of the baton rather
                    // than moBaton itself.
                    var oNewBaton = objCutility.CopyBaton(moBaton);
                    oMailThread = new CMail(ref oNewBaton);
                    // The task is started and not awaited, so RemoveNCR returns without waiting
                    // for the mail send to finish.
                    var myTask = System.Threading.Tasks.Task.Factory.StartNew(() => oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.NEW_MAIL, ref oDsMailDetails, true, true));
                }

            }

            catch (Exception oException)
            {
                // The exception text goes into the RunTimeException message. The return value is
                // whatever miReturnCode held when the exception occurred: -1 before the delete
                // batch, SUCCESS after it.
                moParam = new List<string>();
                moParam.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTMANAGEMENT, (int)CEnumerator.DefectManagement.Diagnosis.RunTimeException, moParam, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
            }

            finally
            {
                // Clears references and records the END diagnosis on every exit path, including
                // the early returns.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiag = null;
                oDBManager = null;
                moSqlGetList = null;
                moParam = null;
            }

            return (CEnumerator.ReturnCode)miReturnCode;
        }
    }
}
