/*
 * Removes a defect-management issue for the current user. ValidateRemoveIssue reads the issue's
 * status, creator and approver. It lets the removal go on only for the approver, or also for the
 * creator while the issue is still Saved. RemoveIssue repeats the null check and calls that
 * validation. It then reads the issue row with its creator, assigned-user and assigned-role rows,
 * builds up to two mail lists from them, runs one SQL batch and logs the operation. After that it
 * marks the reference number as deleted, passes the issue's file ids to DeleteFile and, when mail
 * details were framed, sends mail on a background task. Both methods report problems by adding
 * messages to moBaton.Messages and returning ReturnCode.Fail, with a diagnostics start/end pair
 * around each call.
 */
using System.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using PelvaNix;
using Wrench_DataContract.DefectManagement;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_MessageBank;
using static Wrench_Shared.CEnumerator;
using Wrench_DataContract.Utilities;
using System.Threading.Tasks;
using Wrench_DataContract.Mail;
using IssueList = Wrench_DataContract.DefectManagement.IssueList;
using Task = System.Threading.Tasks.Task;
using SQL = Wrench_DataContract.Utilities.SQL;

namespace PelvaNix
{
    public partial class CDefectManagement
    {
        #region RemoveIssue

        /// <summary>
        /// Decides whether the current user (moBaton.iUserId) may remove the issue. It returns
        /// Success only when every check passes; otherwise it returns Fail with a message added to
        /// moBaton.Messages.
        /// </summary>
        public CEnumerator.ReturnCode ValidateRemoveIssue(IssueList oIssueList)
        {
            #region VariableDeclaration

            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> oLstTrace = null;
            CUtility oCUtility = new CUtility(ref moBaton);
            List<string> oLstParameter = null;
            DataSet oDsRole = null;
            // TryParse below overwrites these starting values, so an empty or non-numeric APPROVER
            // or CREATED_BY column ends up as 0, not -1.
            int iApprover = -1, iCreatedBy = -1;
            bool bIsValidate = true;
            // Starts as Fail so every early return and the catch path report failure; only the
            // last step of the try sets Success.
            CEnumerator.ReturnCode oRtnCode = CEnumerator.ReturnCode.Fail;
            #endregion VariableDeclaration
            
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.WcfStart);

                oDBManager = new CDBManager(ref moBaton);

                CTools oCTools = new CTools(ref moBaton);

                #region Validation

                // Issue List Collection
                if (oIssueList == null)
                {
                    // Message 2 is added and the method returns before any query runs.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, 2, null, 1));
                    return oRtnCode;
                }

                #region Issue Status
                oLstParameter = new List<string>();
                // If ISSUE_ID.Value or issueHeader throws, the exception is reported through the
                // catch with message 1.
                oLstParameter.Add(oIssueList.issueHeader.ISSUE_ID.Value.ToString());
                
                oDsRole = new DataSet();
                // FilterFields reduces the ValidateRemoveIssue query to the three columns used
                // below; its only parameter is the issue id.
                oDsRole = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.DefectManagement, ((int)CSQLFiles.ValidateRemoveIssue), oLstParameter), "ISSUE_STATUS,CREATED_BY,APPROVER"));
                
                // No row means the issue id was not found, so message 3 is added and Fail
                // returned.
                if (oDsRole == null || oDsRole.Tables.Count < 1 || oDsRole.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, 3, null, 1));
                    return oRtnCode;
                }
                int.TryParse(oDsRole.Tables[0].Rows[0]["APPROVER"].ToString(), out iApprover);
                                               
                int.TryParse(oDsRole.Tables[0].Rows[0]["CREATED_BY"].ToString(), out iCreatedBy);
                


                // A Saved issue may be removed by its approver or its creator; in any other status
                // only the approver may remove it. Example: approver 7, creator 12, user 12 passes
                // while the issue is Saved, but gets message 135 in any other status.
                if (Convert.ToInt32(oDsRole.Tables[0].Rows[0]["ISSUE_STATUS"]) == (int)CEnumerator.DefectManagement.ApprovalStatus.Saved)
                {
                    if (iApprover != moBaton.iUserId && iCreatedBy!=moBaton.iUserId)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, 135, null, 1));
                        bIsValidate = false;
                    }
                }
                else if (iApprover != moBaton.iUserId)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, 135, null, 1));
                    bIsValidate = false;
                }


                #endregion Issue Status

                #endregion Validation

                // Validation failed
                if (!bIsValidate)
                {
                    return oRtnCode;
                }

                oRtnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception oEx)
            {
                oLstTrace = new List<string>();
                oLstTrace.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, 1, oLstTrace, 1));
            }
            finally
            {
                // Runs on every exit path, early returns included, so each WcfStart is paired with
                // a WcfEnd.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.WcfEnd);
                #region DisposeObject
                oDiag = null;
                oDBManager = null;
                oLstTrace = null;
                oLstParameter = null; 
                oDsRole = null; 

                #endregion
            }
            return oRtnCode;
        }
        #endregion RemoveIssue

        #region RemoveIssue

        /// <summary>
        /// Removes the issue once ValidateRemoveIssue approves it. Success is decided once the SQL
        /// batch has run and the log entry is written; number marking, the file delete and the mail
        /// send all run after oRtnCode is already Success.
        /// </summary>
        public CEnumerator.ReturnCode RemoveIssue(IssueList oIssueList)
        {
            #region VariableDeclaration
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> oLstTrace = null;
            List<string> oLstQry = null;
            List<string> oLstParameter = null;
            DataSet oDsIssue = null;
            DataSet oDsRevision = null;
            string sIssueRefNo = string.Empty;
            CDocument oCDocument = null;
            DataRow oDr = null;
            DataSet oDsInput  = null;
            List<SQL> oLstSQL = null;
            string sSql = string.Empty;
            DataSet oDsMailDetails = null;
            int iStatus = -1;
            CEnumerator.ReturnCode oRtnCode = CEnumerator.ReturnCode.Fail;
            MailList oMailList = null;
            MailRequest oMailRequest = null;
            // Numbers the mail lists in the order they are built; it advances after the first
            // block whether or not that list was kept.
            int iProcessId = 1;
            // Set whenever any recipient is added; FrameMailStructure is called only when it is
            // true.
            bool bNotification = false;
            CMail oMailThread;
            #endregion VariableDeclaration
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.WcfStart);

                oDBManager = new CDBManager(ref moBaton);

                CTools oCTools = new CTools(ref moBaton);

                oCDocument = new CDocument(ref moBaton);

                CMail oCMail = new CMail(ref moBaton);
                #region Validation

                // Issue List Collection
                if (oIssueList == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, 2, null, 1));
                    return oRtnCode;
                }

                // Validation adds its own messages, so this method returns Fail without adding
                // another.
                if (ValidateRemoveIssue(oIssueList) == CEnumerator.ReturnCode.Fail)
                    return oRtnCode;

                #region Issue Status
                oLstParameter = new List<string>();
                oLstParameter.Add(oIssueList.issueHeader.ISSUE_ID.Value.ToString());
                #endregion Issue Status
                #endregion Validation

                oLstSQL = new List<SQL>();
                // Builds the same ValidateRemoveIssue SQL, this time unfiltered and with the
                // parameter list attached to the SQL entry. Its row becomes table 0 and must
                // supply ISSUE_REF_NO, ISSUE_STATUS, APPROVER, CREATED_BY and NOTIFICATION_STATUS.
                sSql = CSQLManager.GetSQL(CEnumerator.Modules.DefectManagement, ((int)CSQLFiles.ValidateRemoveIssue));
                oLstSQL.Add(new SQL { Query = sSql, Parameter = oLstParameter });
                // The empty string becomes the second parameter for the three queries that follow,
                // so they are built with the issue id and "".
                oLstParameter.Add("");

                // Result tables keep this order: 0 holds the issue row, 1 the creator rows, 2 the
                // assigned users and 3 the assigned roles. The mail code below indexes them by
                // position.
                oLstSQL.Add(new SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.DefectManagement, ((int)CSQLFiles.getCreatedBy), oLstParameter) });
                oLstSQL.Add(new SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.DefectManagement, ((int)CSQLFiles.getAssignedToUser), oLstParameter) });
                oLstSQL.Add(new SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.DefectManagement, ((int)CSQLFiles.getAssignedToRole), oLstParameter) });
                

                oDsRevision=new DataSet();
                // All four queries go through a single GetData call; a missing table 0 row gives
                // message 3.
                oDsRevision = oDBManager.GetData(oLstSQL);
                
                if (oDsRevision == null || oDsRevision.Tables.Count < 1 || oDsRevision.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, 3, null, 1));
                    return oRtnCode;
                }


                // Kept for the log text and for MarkDeletedNumbers.
                sIssueRefNo = oDsRevision.Tables[0].Rows[0]["ISSUE_REF_NO"].ToString();

                #region  SetIssueID and get File Id from ISSUE_FILE and ISSUE_FILE_TRANS
                // A non-numeric status leaves iStatus at 0.
                int.TryParse(oDsRevision.Tables[0].Rows[0]["ISSUE_STATUS"].ToString(), out iStatus);

                oLstQry = new List<string>();
                oLstParameter = new List<string>();

                oLstParameter.Add(oIssueList.issueHeader.ISSUE_ID.Value.ToString());

                oDsIssue = new DataSet();
                // Only FILE_ID is kept from both file queries. Their results feed the file delete
                // at the end: table 0 comes from the issue files and table 1 from the transmittal
                // files.
                oLstQry.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.DefectManagement, ((int)CSQLFiles.GetIssueFile), oLstParameter), "FILE_ID"));
                oLstQry.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.DefectManagement, ((int)CSQLFiles.GetIssueFileTrans), oLstParameter), "FILE_ID"));
                // Runs the two file queries now, before the list grows. oLstQry is then reused, so
                // the ExecuteSQL batch below holds these two queries followed by the ten appended
                // next.
                oDsIssue = oDBManager.GetData(oLstQry);
                oDsMailDetails = new DataSet();
                oLstParameter = new List<string>();
                oLstParameter.Add(oIssueList.issueHeader.ISSUE_ID.Value.ToString());
                // Each query here is built with just the issue id. GetSQL returns finished text,
                // so adding the notification type afterwards affects only the
                // GetNotificationStatus query.
                oLstQry.Add(CSQLManager.GetSQL( CEnumerator.Modules.DefectManagement, ((int)CSQLFiles.GetMailList), oLstParameter));
                oLstQry.Add(CSQLManager.GetSQL(CEnumerator.Modules.DefectManagement, ((int)CSQLFiles.GetMailInternal), oLstParameter));
                oLstQry.Add(CSQLManager.GetSQL(CEnumerator.Modules.DefectManagement, ((int)CSQLFiles.GetMailExtenalRecipients), oLstParameter));
                oLstQry.Add(CSQLManager.GetSQL(CEnumerator.Modules.DefectManagement, ((int)CSQLFiles.GetMailExtenalOthers), oLstParameter));
                oLstQry.Add(CSQLManager.GetSQL(CEnumerator.Modules.DefectManagement, ((int)CSQLFiles.GetMailExtenalRoles), oLstParameter));
                oLstQry.Add(CSQLManager.GetSQL(CEnumerator.Modules.DefectManagement, ((int)CSQLFiles.GetMailExtenalUsers), oLstParameter));
                oLstQry.Add(CSQLManager.GetSQL(CEnumerator.Modules.DefectManagement, ((int)CSQLFiles.GetAssignedToUser), oLstParameter));
                oLstQry.Add(CSQLManager.GetSQL(CEnumerator.Modules.DefectManagement, ((int)CSQLFiles.GetAssignedToRole), oLstParameter));
                oLstParameter.Add(((int)NotificationType.DEFECT_MANAGEMENT).ToString());
                oLstQry.Add(CSQLManager.GetSQL(CEnumerator.Modules.DefectManagement, ((int)CSQLFiles.GetNotificationStatus), oLstParameter));
                // A fresh list, so GetCreatedByName gets only the issue id.
                oLstParameter = new List<string>();
                oLstParameter.Add(oIssueList.issueHeader.ISSUE_ID.Value.ToString());
                oLstQry.Add(CSQLManager.GetSQL(CEnumerator.Modules.DefectManagement, ((int)CSQLFiles.GetCreatedByName), oLstParameter));
                                
                oMailRequest = new MailRequest();
                oMailRequest.mailList = new List<MailList>();

                // Builds the first mail list, for the approver and the assignees. It is entered
                // when there are assigned users or roles, or when APPROVER is non-empty as text (a
                // DBNull value prints as empty).
                if (oDsRevision.Tables[2].Rows.Count > 0 || oDsRevision.Tables[3].Rows.Count > 0 || oDsRevision.Tables[0].Rows[0]["APPROVER"].ToString().Length > 0)
                {
                    oMailList = new MailList()
                    {
                        PROCESS_ID = iProcessId,
                        mailHeader = new MailHeader()
                        {
                            OBJECT_ID = new List<int> { (int)oIssueList.issueHeader.ISSUE_ID },
                            OPERATION_ID = (int)MailModule.DefectManagement,
                            SUB_OPERATION_ID = (int)CEnumerator.DefectManagement.SubOperations.DeleteToReassign,
                            EXT_MAIL_TYPE = (int)CEnumerator.Mail.Types.NEW_ITEM,
                            CONTENT_TYPE = (int)CEnumerator.Mail.Content.FRAMEWORK
                        }
                    };
                    oMailList.mailInternalUsers = new List<MailInternalUser>();
                    // For a Saved issue only the approver is mailed, and only when
                    // NOTIFICATION_STATUS is Active and the approver id is positive; assignees are
                    // not mailed.
                    if (iStatus == (int)CEnumerator.DefectManagement.ApprovalStatus.Saved )
                    {
                        if(Convert.ToInt32(oDsRevision.Tables[0].Rows[0]["NOTIFICATION_STATUS"]) == (int)CEnumerator.Notification.Status.Active && Convert.ToInt32(oDsRevision.Tables[0].Rows[0]["APPROVER"]) > 0)
                        {
                            oMailList.mailInternalUsers.Add(new MailInternalUser { USER_ID = Convert.ToInt32(oDsRevision.Tables[0].Rows[0]["APPROVER"]), MAIL_MODE = (int)CEnumerator.Mail.Modes.TO });
                            bNotification = true;
                        } 
                    }
                    else
                    {
                        // A Verified issue adds nobody, so the list stays empty and is dropped
                        // below. Any other status mails the approver (if the id is positive) plus
                        // every USER_ID from tables 2 and 3. No de-duplication is done, so a user
                        // who is both approver and assignee is listed twice.
                        switch(iStatus)
                        {
                            case ((int)CEnumerator.DefectManagement.ApprovalStatus.Verified):
                                break;
                            default:
                                if (Convert.ToInt32(oDsRevision.Tables[0].Rows[0]["APPROVER"]) > 0)
                                {
                                    oMailList.mailInternalUsers.Add(new MailInternalUser { USER_ID = Convert.ToInt32(oDsRevision.Tables[0].Rows[0]["APPROVER"]), MAIL_MODE = (int)CEnumerator.Mail.Modes.TO });
                                    bNotification = true;
                                } 
                                if(oDsRevision.Tables[2].Rows.Count > 0)
                                {
                                    var users = oDsRevision.Tables[2].AsEnumerable()
                                                    .Select(row => new MailInternalUser
                                                    {
                                                        USER_ID = row.Field<int>("USER_ID"),
                                                        MAIL_MODE = (int)CEnumerator.Mail.Modes.TO
                                                    }).ToList();
                                    oMailList.mailInternalUsers.AddRange(users);
                                    bNotification = true;
                                }

                                if (oDsRevision.Tables[3].Rows.Count > 0)
                                {
                                    var users = oDsRevision.Tables[3].AsEnumerable()
                                                    .Select(row => new MailInternalUser
                                                    {
                                                        USER_ID = row.Field<int>("USER_ID"),
                                                        MAIL_MODE = (int)CEnumerator.Mail.Modes.TO
                                                    }).ToList();
                                    oMailList.mailInternalUsers.AddRange(users);
                                    bNotification = true;
                                }
                                break;
                        }
                    }

                    // A list without recipients is not sent, but iProcessId still advances.
                    // Example: for a Verified issue the first list is dropped and the creator list
                    // gets PROCESS_ID 2.
                    if (oMailList.mailInternalUsers != null && oMailList.mailInternalUsers.Count() > 0)
                    {
                        oMailRequest.mailList.Add(oMailList);
                    }
                    iProcessId += 1;
                    
                    
                }

                // Builds the second mail list, for the creator rows in table 1 and the CREATED_BY
                // column.
                if (oDsRevision.Tables[1].Rows.Count > 0 || oDsRevision.Tables[0].Rows[0]["CREATED_BY"].ToString().Length > 0)
                {
                    oMailList = new MailList()
                    {
                        PROCESS_ID = iProcessId,
                        mailHeader = new MailHeader()
                        {
                            OBJECT_ID = new List<int> { (int)oIssueList.issueHeader.ISSUE_ID },
                            OPERATION_ID = (int)MailModule.DefectManagement,
                            SUB_OPERATION_ID = (int)CEnumerator.DefectManagement.SubOperations.DeleteToCreatedBy,
                            EXT_MAIL_TYPE = (int)CEnumerator.Mail.Types.NEW_ITEM,
                            CONTENT_TYPE = (int)CEnumerator.Mail.Content.FRAMEWORK
                        }
                    };

                    oMailList.mailInternalUsers = new List<MailInternalUser>();
                    if (oDsRevision.Tables[1].Rows.Count > 0)
                    {
                        var users = oDsRevision.Tables[1].AsEnumerable()
                                        .Select(row => new MailInternalUser
                                        {
                                            USER_ID = row.Field<int>("USER_ID"),
                                            MAIL_MODE = (int)CEnumerator.Mail.Modes.TO
                                        }).ToList();
                        oMailList.mailInternalUsers.AddRange(users);
                        bNotification = true;
                    }

                    // Both the table 1 rows and the CREATED_BY id are added, so the same user may
                    // appear twice.
                    if (Convert.ToInt32(oDsRevision.Tables[0].Rows[0]["CREATED_BY"]) > 0)
                    {
                        oMailList.mailInternalUsers.Add(new MailInternalUser { USER_ID = Convert.ToInt32(oDsRevision.Tables[0].Rows[0]["CREATED_BY"]), MAIL_MODE = (int)CEnumerator.Mail.Modes.TO });
                        bNotification = true;
                    }

                    // Unlike the first list, this one is added even when no recipient was found.
                    oMailRequest.mailList.Add(oMailList);
                    iProcessId += 1;

                }
                
                if (bNotification)
                {
                    // Fills oDsMailDetails from the request before the SQL batch runs; the mail
                    // itself is only sent at the very end, after the file delete.
                    oCMail.FrameMailStructure(oMailRequest, ref oDsMailDetails);
                }
                                                 
                // Runs every query gathered in oLstQry as one batch. A Fail ends the method before
                // logging, number marking and the file delete.
                if (oLstQry.Count > 0 && oDBManager.ExecuteSQL(oLstQry) == CEnumerator.ReturnCode.Fail)
                {
                    return oRtnCode;
                }
                #endregion

                LogOperation(CEnumerator.DefectManagement.Operations.SYS_REMOVE_ISSUE, "Issue '" + sIssueRefNo + "' has been removed.", (int)oIssueList.issueHeader.ISSUE_ID, (int)SysOperation.IssueRemoved);

                // Success is set here, before the steps below. A failed DeleteFile therefore
                // returns Success but skips the mail, and an exception below also leaves Success
                // after adding message 1.
                oRtnCode = CEnumerator.ReturnCode.Success;

                //mark Removed Number In Running Number
                CNumberGenerator oCNumberGenerator = new CNumberGenerator(ref moBaton);
                // Runs before the file delete, so the number is marked even when that delete
                // fails.
                oCNumberGenerator.MarkDeletedNumbers(sIssueRefNo, (int)CEnumerator.Numbering.Data.ISSUE);

                #region RemoveFromSFTP
                // Input set for DeleteFile, with one row per file id added to its INPUT_MAIN
                // table.
                oDsInput = oCDocument.GetSchemaDeleteFile();
                //Add Issue File Transmittal for SFTP Delete
                if (oDsIssue != null && oDsIssue.Tables.Count > 0 && oDsIssue.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsIssue.Tables[0].Rows.Count; i++)
                    {
                        oDr = null;
                        oDr = oDsInput.Tables["INPUT_MAIN"].NewRow();
                        // PROCESS_ID counts from 1 over the issue files.
                        oDr["PROCESS_ID"] = (i + 1);
                        oDr["FILE_ID"] = oDsIssue.Tables[0].Rows[i]["FILE_ID"].ToString();
                        oDsInput.Tables["INPUT_MAIN"].Rows.Add(oDr);
                        oDsInput.AcceptChanges();
                    }
                }

                if (oDsIssue != null && oDsIssue.Tables.Count > 0 && oDsIssue.Tables[1].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsIssue.Tables[1].Rows.Count; i++)
                    {
                        oDr = null;
                        oDr = oDsInput.Tables["INPUT_MAIN"].NewRow();
                        // Continues the numbering after the issue files. Example: 2 issue files
                        // get 1 and 2, then 3 transmittal files get 3, 4 and 5.
                        oDr["PROCESS_ID"] = (oDsIssue.Tables[0].Rows.Count + (i + 1));
                        oDr["FILE_ID"] = oDsIssue.Tables[1].Rows[i]["FILE_ID"].ToString();
                        oDsInput.Tables["INPUT_MAIN"].Rows.Add(oDr);
                        oDsInput.AcceptChanges();
                    }
                }
                // DeleteFile is called only when at least one row was added; if it fails, the
                // method returns before the mail is sent.
                if (oDsInput.Tables.Count > 0 && oDsInput.Tables[0].Rows.Count > 0 && oCDocument.DeleteFile(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    return oRtnCode;
                    
                }
                // Mail is sent only if FrameMailStructure produced rows. When bNotification was
                // false, oDsMailDetails stays an empty DataSet and this step is skipped.
                if (oDsMailDetails != null && oDsMailDetails.Tables.Count > 0 && oDsMailDetails.Tables[0].Rows.Count > 0)
                {
                    CUtility oCUtility = new CUtility(ref moBaton);
                    // The task may still be running after this method returns, so it is given the
                    // copy returned by CopyBaton rather than moBaton.
                    var oCopyBaton = oCUtility.CopyBaton(moBaton);
                    oMailThread = new CMail(ref oCopyBaton);
                    TaskFactory tskFactory = new TaskFactory();
                    // The task is not awaited. RemoveIssue returns without waiting for the send,
                    // and an exception inside the task does not reach the catch below.
                    Task newTask = tskFactory.StartNew(() =>
                    {
                        oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.Send, ref oDsMailDetails, true, true);
                    });
                }
                #endregion RemoveFromSFTP
            }
            catch (Exception oEx)
            {
                // The exception text becomes message 1. oRtnCode keeps its value, which is Success
                // if the failure came after logging.
                oLstTrace = new List<string>();
                oLstTrace.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, 1, oLstTrace, 1));
            }
            finally
            {
                // Runs on every exit, early returns included, pairing the WcfStart above.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.WcfEnd);
                #region DisposeObject
                oDiag = null;
                oDBManager = null;
                oLstTrace = null;
                oLstParameter = null;
                oLstQry = null;
                oDsIssue = null;
                oDsRevision = null;
                oCDocument = null;
                oDr = null;
                oDsInput = null;
                oLstSQL = null;
                oMailList = null;
                oMailRequest = null;

                #endregion
            }
            return oRtnCode;
        }
        #endregion RemoveIssue

    }
}
