/*
 * Removes a snag for the current user. ValidateRemoveSnag reloads the snag's status, creator and
 * approver and checks that the user on moBaton may remove it; RemoveSnag calls that check before
 * doing any work. RemoveSnag then reads the snag and its distribution and notification recipients,
 * collects the ids of files on the snag and its comments, builds up to two removal mails, and runs
 * the mail and snag delete statements in one ExecuteSQL call. After logging and marking the
 * reference number deleted, it asks CDocument to delete the collected files and hands the framed
 * mail data to a background task. Both methods report problems by adding messages to
 * moBaton.Messages and returning Failed rather than throwing.
 */
#region "Using Directives"
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Web;

using Wrench_DataContract.DefectManagement;
using Wrench_DataContract.Mail;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
#endregion

namespace PelvaNix
{
    public partial class CDefectManagement
    {
        #region "New Operations"
        /// <summary>
        /// validate the remove snag operation
        /// </summary>
        /// <param name="oSnagList">snag object</param>
        /// <returns>process return code</returns>
        public CEnumerator.ReturnCode ValidateRemoveSnag(Snaglist oSnagList)
        {
            // Starts as Failed and only the success path at the end changes it, so every early
            // return and the catch report Failed.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<String> oParameters = null;
            List<String> oError = null;
            DataSetMapper oDSMapper = new DataSetMapper();
            DataSet oDsResult = null;
            CUtility oUtil = new CUtility(ref moBaton);
            int iApprover = -1;
            int iCreatedBy = -1;
            string sSuccess = string.Empty;
            bool bSuccess = true;
            string sSQL = string.Empty;

            try
            {
                // Paired with the COMPILEREND call in the finally block, which runs on every exit,
                // including the early returns below.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.COMPILERSTART);

                oDBManager = new CDBManager(ref moBaton);
                CTools oTool = new CTools(ref moBaton);


                if (oSnagList == null)
                {
                    // A null snag adds NO_SNAG_INSTANCE and returns Failed without touching the
                    // database.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CALYPSODEFECTMANAGEMENT, (int)CEnumerator.DefectManagement.DefectManagementMsg.NO_SNAG_INSTANCE, null));
                    return eReturnCode;
                }
                oParameters = new List<string>();
                // A null snagHeader throws here and ends in the catch as a PROCESS_FAIL message.
                oParameters.Add(oSnagList.snagHeader.SNAG_ID.ToString());
                oDsResult = new DataSet();
                // FilterFields narrows the GET_SNAG_INFO query to the three columns the permission
                // check needs, and only the first row is read.
                oDsResult = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL((int)CEnumerator.Modules.CALYPSODEFECTMANAGEMENT, (int)CEnumerator.DefectManagement.SQL.GET_SNAG_INFO, oParameters), "SNAG_STATUS,CREATED_BY,APPROVER"), false);

                // No row means the snag id is unknown, so NO_SNAG_RECORD is added and Failed
                // returned.
                if (oDsResult == null || oDsResult.Tables.Count < 1 || oDsResult.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CALYPSODEFECTMANAGEMENT, (int)CEnumerator.DefectManagement.DefectManagementMsg.NO_SNAG_RECORD, null));
                    return eReturnCode;
                }
                // int.TryParse writes 0 on failure, so a null or non-numeric APPROVER or
                // CREATED_BY leaves 0, not the initial -1.
                int.TryParse(oDsResult.Tables[0].Rows[0]["APPROVER"].ToString(), out iApprover);
                int.TryParse(oDsResult.Tables[0].Rows[0]["CREATED_BY"].ToString(), out iCreatedBy);

                // While the snag is IS_ACTIVE, its approver or its creator may remove it; in every
                // other status only the approver may. For example, with APPROVER 12, CREATED_BY 30
                // and user 30, an active snag passes, while any other status fails with
                // REMOVE_ACTIONABLE. Convert.ToInt32 throws on a null status, which lands in the
                // catch.
                if (Convert.ToInt32(oDsResult.Tables[0].Rows[0]["SNAG_STATUS"]) == (int)CEnumerator.DefectManagement.Status.IS_ACTIVE)
                {
                    if (iApprover != moBaton.iUserId && iCreatedBy != moBaton.iUserId)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CALYPSODEFECTMANAGEMENT, (int)CEnumerator.DefectManagement.DefectManagementMsg.REMOVE_ACTIONABLE, null));
                        bSuccess = false;
                    }
                }
                else
                {
                    if (iApprover != moBaton.iUserId)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CALYPSODEFECTMANAGEMENT, (int)CEnumerator.DefectManagement.DefectManagementMsg.REMOVE_ACTIONABLE, null));
                        bSuccess = false;
                    }
                }

                // Each branch clears bSuccess only after adding its message, so a caller finds the
                // reason in moBaton.Messages.
                if (bSuccess)
                {
                    eReturnCode = CEnumerator.ReturnCode.Success;
                }

            }
            catch (Exception exc)
            {
                // The exception text travels as the PROCESS_FAIL message parameter, and
                // eReturnCode is still Failed here.
                oError = new List<string>();
                oError.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CALYPSODEFECTMANAGEMENT, (int)CEnumerator.DefectManagement.DefectManagementMsg.PROCESS_FAIL, oError));
            }
            finally
            {

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.COMPILEREND);
                oDiag = null;
                oDBManager = null;
                oError = null;
                oParameters = null;
                oDsResult = null;
            }

            return eReturnCode;
        }


        /// <summary>
        /// remove the snag
        /// </summary>
        /// <param name="oSnagList">snag object</param>
        /// <returns>process return code</returns>
        public CEnumerator.ReturnCode RemoveSnag(Snaglist oSnagList)
        {
            #region "Local declarations"
            // Stays Failed until the removal batch has run and been logged.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;

            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> oError = null;
            List<string> oParameters = null;
            List<string> oSQL = null;
            List<SQL> oSQLList = null;
            CDocument oDocumentObj = null;
            MailList oMailList = null;
            MailRequest oMailRequest = null;
            CMail oMail = null;

            DataSet oDsData = null;
            DataSet oDsDelFile = null;
            DataRow oNDr = null;
            DataSet oDsResult = null;
            DataSet oDsMailDetails = null;

            // Numbers the mail lists built below. It is incremented after each mail block, whether
            // or not that block's list was kept.
            Int32 iProcessId = 1;
            // Set whenever a recipient is added to either mail list; FrameMailStructure runs only
            // when it is true.
            bool bIsMail = false;

            Int32 iStage = -1;
            string sSQL = string.Empty;

            string sRefNo = string.Empty;
            #endregion "Local declarations"

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.COMPILERSTART);

                oDBManager = new CDBManager(ref moBaton);
                CTools oTool = new CTools(ref moBaton);
                oDocumentObj = new CDocument(ref moBaton);
                oMail = new CMail(ref moBaton);

                #region "Parameters validation"
                if (oSnagList == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CALYPSODEFECTMANAGEMENT, (int)CEnumerator.DefectManagement.DefectManagementMsg.NO_SNAG_INSTANCE, null));
                    return eReturnCode;
                }

                // ValidateRemoveSnag adds its own messages and queries the snag a second time. It
                // returns only Failed or Success, so any refusal stops here.
                if (ValidateRemoveSnag(oSnagList) == CEnumerator.ReturnCode.Failed)
                {
                    return eReturnCode;
                }
                #endregion "Parameters validation"

                #region "SQL Executor"
                oParameters = new List<string>();
                oParameters.Add(oSnagList.snagHeader.SNAG_ID.ToString());
                // This query is fetched without parameters; its list is passed as the SQL object's
                // Parameter instead of being given to GetSQL.
                sSQL = CSQLManager.GetSQL((int)CEnumerator.Modules.CALYPSODEFECTMANAGEMENT, (int)CEnumerator.DefectManagement.SQL.GET_SNAG_INFO);
                oSQLList = new List<SQL>();

                oSQLList.Add(new SQL() { Query = sSQL, Parameter = oParameters });


                // This appends to the same list the first SQL entry holds as its Parameter, so
                // that entry also sees the empty string. The next three queries are built with
                // SNAG_ID and the empty string.
                oParameters.Add("");
                oSQLList.Add(new SQL() { Query = CSQLManager.GetSQL((int)CEnumerator.Modules.CALYPSODEFECTMANAGEMENT, (int)CEnumerator.DefectManagement.SQL.GET_SNAG_DIST_INFO, oParameters) });

                oSQLList.Add(new SQL() { Query = CSQLManager.GetSQL((int)CEnumerator.Modules.CALYPSODEFECTMANAGEMENT, (int)CEnumerator.DefectManagement.SQL.GET_SNAG_DISTNOTIFY_INFO, oParameters) });
                oSQLList.Add(new SQL() { Query = CSQLManager.GetSQL((int)CEnumerator.Modules.CALYPSODEFECTMANAGEMENT, (int)CEnumerator.DefectManagement.SQL.GET_SNAG_NOTIFY_INFO, oParameters) });

                oDsResult = new DataSet();
                // The result is read as four tables in query order: 0 is snag info, 1 distribution
                // recipients, 2 distribution-notify recipients and 3 notify recipients. Tables 1
                // to 3 are later read by index.
                oDsResult = oDBManager.GetData(oSQLList, false);

                // Only table 0 is checked; a missing snag row stops the removal with
                // NO_SNAG_RECORD.
                if (oDsResult == null || oDsResult.Tables.Count < 1 || oDsResult.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CALYPSODEFECTMANAGEMENT, (int)CEnumerator.DefectManagement.DefectManagementMsg.NO_SNAG_RECORD, null));
                    return eReturnCode;
                }
                // The reference number is kept for the log text and for MarkDeletedNumbers, which
                // run after the snag rows have been deleted.
                sRefNo = oDsResult.Tables[0].Rows[0]["SNAG_REF_NO"].ToString();


                // iStage decides who gets the approver mail; a non-numeric status leaves 0.
                int.TryParse(oDsResult.Tables[0].Rows[0]["SNAG_STATUS"].ToString(), out iStage);

                #region Get File ids
                oSQL = new List<string>();
                oParameters = new List<string>();
                oParameters.Add(oSnagList.snagHeader.SNAG_ID.ToString());

                oDsData = new DataSet();
                // These two FILE_ID queries fill oDsData.Tables[0] with files on the snag and
                // Tables[1] with files on its comments. Both are read after the delete batch to
                // build the file delete request.
                oSQL.Add(CSQLManager.FilterFields(CSQLManager.GetSQL((int)CEnumerator.Modules.CALYPSODEFECTMANAGEMENT, (int)CEnumerator.DefectManagement.SQL.GET_SNAG_FILE_INFO, oParameters), "FILE_ID"));
                oSQL.Add(CSQLManager.FilterFields(CSQLManager.GetSQL((int)CEnumerator.Modules.CALYPSODEFECTMANAGEMENT, (int)CEnumerator.DefectManagement.SQL.GET_SNAG_COMMENTS_DATA, oParameters), "FILE_ID"));
                oDsData = oDBManager.GetData(oSQL, false);
                #endregion

                #region Mail
                // oSQL is not cleared, so the two FILE_ID queries stay at its head and are passed
                // to ExecuteSQL along with the statements added below.
                oParameters = new List<string>();
                oParameters.Add(oSnagList.snagHeader.SNAG_ID.ToString());

                #region oSQL
                // Statements run in the order added: mail content and each mail detail set, then
                // REMOVE_MAIL, and REMOVE_SNAG last.
                oSQL.Add(CSQLManager.GetSQL((int)CEnumerator.Modules.CALYPSODEFECTMANAGEMENT, (int)CEnumerator.DefectManagement.SQL.REMOVE_MAILCONTENT, oParameters));
                oSQL.Add(CSQLManager.GetSQL((int)CEnumerator.Modules.CALYPSODEFECTMANAGEMENT, (int)CEnumerator.DefectManagement.SQL.REMOVE_BCCMAIL_DETAIL, oParameters));
                oSQL.Add(CSQLManager.GetSQL((int)CEnumerator.Modules.CALYPSODEFECTMANAGEMENT, (int)CEnumerator.DefectManagement.SQL.REMOVE_CCMAIL_DETAIL, oParameters));
                oSQL.Add(CSQLManager.GetSQL((int)CEnumerator.Modules.CALYPSODEFECTMANAGEMENT, (int)CEnumerator.DefectManagement.SQL.REMOVE_TO_MAIL_DETAIL, oParameters));
                oSQL.Add(CSQLManager.GetSQL((int)CEnumerator.Modules.CALYPSODEFECTMANAGEMENT, (int)CEnumerator.DefectManagement.SQL.REMOVE_MAILATTACH_DETAIL, oParameters));
                oSQL.Add(CSQLManager.GetSQL((int)CEnumerator.Modules.CALYPSODEFECTMANAGEMENT, (int)CEnumerator.DefectManagement.SQL.REMOVE_MAIL_REPORTS, oParameters));
                oSQL.Add(CSQLManager.GetSQL((int)CEnumerator.Modules.CALYPSODEFECTMANAGEMENT, (int)CEnumerator.DefectManagement.SQL.REMOVE_MAIL_USER_DETAIL, oParameters));
                oSQL.Add(CSQLManager.GetSQL((int)CEnumerator.Modules.CALYPSODEFECTMANAGEMENT, (int)CEnumerator.DefectManagement.SQL.REMOVE_MAIL_EXTUSER_DETAIL, oParameters));

                // Only REMOVE_MAIL gets a second parameter, "1", after the SNAG_ID.
                oParameters.Add(1.ToString());
                oSQL.Add(CSQLManager.GetSQL((int)CEnumerator.Modules.CALYPSODEFECTMANAGEMENT, (int)CEnumerator.DefectManagement.SQL.REMOVE_MAIL, oParameters));

                // A fresh list, so REMOVE_SNAG gets only the SNAG_ID.
                oParameters = new List<string>();
                oParameters.Add(oSnagList.snagHeader.SNAG_ID.ToString());
                oSQL.Add(CSQLManager.GetSQL((int)CEnumerator.Modules.CALYPSODEFECTMANAGEMENT, (int)CEnumerator.DefectManagement.SQL.REMOVE_SNAG, oParameters));
                #endregion oSQL

                oMailRequest = new MailRequest();
                oMailRequest.mailList = new List<MailList>();
                // The approver mail is built when there are notify or distribution-notify
                // recipients or an APPROVER value. A null APPROVER becomes an empty string through
                // ToString and counts as absent.
                if (oDsResult.Tables[2].Rows.Count > 0 || oDsResult.Tables[3].Rows.Count > 0 || oDsResult.Tables[0].Rows[0]["APPROVER"].ToString().Length > 0)
                {
                    #region send to mail
                    #region Add mail - premap mail template
                    oMailList = new MailList();
                    // GetHashCode on these enum values returns their underlying integer, which is
                    // what the header fields store.
                    oMailList.PROCESS_ID = iProcessId;
                    oMailList.mailHeader =
                          new MailHeader()
                          {
                              OBJECT_ID = new List<int>() { oSnagList.snagHeader.SNAG_ID.Value },
                              OPERATION_ID = CEnumerator.Mail.Operations.REMOVE_SNAG.GetHashCode(),
                              SUB_OPERATION_ID = CEnumerator.Mail.RemoveSnagState.APPROVER.GetHashCode(),
                              EXT_MAIL_TYPE = CEnumerator.Mail.ExternalMailType.BCC.GetHashCode(),
                              CONTENT_TYPE = CEnumerator.Mail.ContentTemplate.TEMPLATE.GetHashCode()

                          };
                    oMailList.mailInternalUsers = new List<MailInternalUser>();
                    // For an active snag only the approver is mailed, and only when
                    // NOTIFICATION_STATUS is 1 and APPROVER is positive.
                    if (iStage == (int)CEnumerator.DefectManagement.Status.IS_ACTIVE && Convert.ToInt32(oDsResult.Tables[0].Rows[0]["NOTIFICATION_STATUS"]) == 1 && Convert.ToInt32(oDsResult.Tables[0].Rows[0]["APPROVER"]) > 0)
                    {
                        oMailList.mailInternalUsers.Add(new MailInternalUser()
                        {
                            USER_ID = Convert.ToInt32(oDsResult.Tables[0].Rows[0]["APPROVER"]),
                            MAIL_MODE = CEnumerator.Mail.InternalUsers.TO.GetHashCode()
                        });
                        bIsMail = true;
                    }

                    // IS_ACTIVE and DIST_REMOVED add nobody more; every other status mails the
                    // approver plus the users in tables 2 and 3.
                    switch (iStage)
                    {
                        case (int)CEnumerator.DefectManagement.Status.IS_ACTIVE:
                        case (int)CEnumerator.DefectManagement.Status.DIST_REMOVED:
                            break;
                        default:
                            if (Convert.ToInt32(oDsResult.Tables[0].Rows[0]["APPROVER"]) > 0)
                            {
                                oMailList.mailInternalUsers.Add(new MailInternalUser()
                                {
                                    USER_ID = Convert.ToInt32(oDsResult.Tables[0].Rows[0]["APPROVER"]),
                                    MAIL_MODE = CEnumerator.Mail.InternalUsers.TO.GetHashCode()
                                });
                                bIsMail = true;
                            }
                            if (oDsResult.Tables[2].Rows.Count > 0)
                            {
                                // Field<int> requires a non-null integer USER_ID in every row; a
                                // null value throws and ends in the catch.
                                List<MailInternalUser> distNotifyUsersToAdd = oDsResult.Tables[2].AsEnumerable()
                                           .Select(row => new MailInternalUser() { USER_ID = row.Field<int>("USER_ID"), MAIL_MODE = CEnumerator.Mail.InternalUsers.TO.GetHashCode() }).ToList();

                                // The filter compares against the list as it stood before this
                                // AddRange. A user already present, such as the approver, is
                                // skipped, but a user repeated within table 2 is added each time.
                                // For example, with approver 7 present and table 2 rows 7, 9, 9,
                                // the list becomes 7, 9, 9.
                                oMailList.mailInternalUsers.AddRange(distNotifyUsersToAdd.Where(x =>
                                                                                          !oMailList.mailInternalUsers.Any(y =>
                                                                                                y.USER_ID == x.USER_ID && y.MAIL_MODE == x.MAIL_MODE)).ToList());
                                bIsMail = true;
                            }
                            if (oDsResult.Tables[3].Rows.Count > 0)
                            {
                                List<MailInternalUser> notifyUsersToAdd = oDsResult.Tables[3].AsEnumerable()
                                       .Select(row => new MailInternalUser() { USER_ID = row.Field<int>("USER_ID"), MAIL_MODE = CEnumerator.Mail.InternalUsers.TO.GetHashCode() }).ToList();

                                // Same filter, now against the approver and the table 2 users.
                                // With 7 and 9 present and table 3 rows 9 and 11, only 11 is
                                // added.
                                oMailList.mailInternalUsers.AddRange(notifyUsersToAdd.Where(x =>
                                                                                          !oMailList.mailInternalUsers.Any(y =>
                                                                                                y.USER_ID == x.USER_ID && y.MAIL_MODE == x.MAIL_MODE)).ToList());

                                bIsMail = true;
                            }
                            break;
                    }
                    // An approver list with no recipients is dropped, yet iProcessId still
                    // advances, so the creator list then carries PROCESS_ID 2.
                    if (oMailList.mailInternalUsers != null && oMailList.mailInternalUsers.Count() > 0)
                    {
                        oMailRequest.mailList.Add(oMailList);
                    }

                    #endregion Add mail - premap mail template
                    #region Add snag mail
                    iProcessId++;
                    #endregion  Add snag mail
                    #endregion send to mail
                }

                // The creator mail is built when there are distribution recipients or a CREATED_BY
                // value.
                if (oDsResult.Tables[1].Rows.Count > 0 || oDsResult.Tables[0].Rows[0]["CREATED_BY"].ToString().Length > 0)
                {
                    #region add to mail
                    oMailList = new MailList();
                    oMailList.PROCESS_ID = iProcessId;
                    oMailList.mailHeader =
                          new MailHeader()
                          {
                              OBJECT_ID = new List<int>() { oSnagList.snagHeader.SNAG_ID.Value },
                              OPERATION_ID = CEnumerator.Mail.Operations.REMOVE_SNAG.GetHashCode(),
                              SUB_OPERATION_ID = CEnumerator.Mail.RemoveSnagState.CREATOR.GetHashCode(),
                              EXT_MAIL_TYPE = CEnumerator.Mail.ExternalMailType.BCC.GetHashCode(),
                              CONTENT_TYPE = CEnumerator.Mail.ContentTemplate.TEMPLATE.GetHashCode()
                          };
                    oMailList.mailInternalUsers = new List<MailInternalUser>();
                    if (oDsResult.Tables[1].Rows.Count > 0)
                    {
                        List<MailInternalUser> snagDistNotifyUsersToAdd = oDsResult.Tables[1].AsEnumerable()
                           .Select(row => new MailInternalUser() { USER_ID = row.Field<int>("USER_ID"), MAIL_MODE = CEnumerator.Mail.InternalUsers.TO.GetHashCode() }).ToList();
                        // Table 1 users are added without the duplicate filter used for the
                        // approver mail.
                        oMailList.mailInternalUsers.AddRange(snagDistNotifyUsersToAdd);
                        bIsMail = true;
                    }
                    // The creator is added only when CREATED_BY is positive.
                    if (Convert.ToInt32(oDsResult.Tables[0].Rows[0]["CREATED_BY"]) > 0)
                    {
                        oMailList.mailInternalUsers.Add(new MailInternalUser()
                        {
                            USER_ID = Convert.ToInt32(oDsResult.Tables[0].Rows[0]["CREATED_BY"]),
                            MAIL_MODE = CEnumerator.Mail.InternalUsers.TO.GetHashCode()
                        });
                        bIsMail = true;
                    }
                    // This list is added even if it has no recipients.
                    oMailRequest.mailList.Add(oMailList);
                    #endregion
                    iProcessId++;
                }
                oDsMailDetails = new DataSet();
                // FrameMailStructure fills oDsMailDetails by reference. It runs before ExecuteSQL,
                // so the snag and its mail rows still exist while the mail data is built.
                if (bIsMail)
                {
                    oMail.FrameMailStructure(oMailRequest, ref oDsMailDetails);
                }
                #endregion Mail
                #endregion "SQL Executor"

                #region "Scope execution"

                if (oSQL.Count > 0)
                {
                    // All statements go in one ExecuteSQL call. On failure the method returns
                    // Failed before logging, number marking or file deletion.
                    if (oDBManager.ExecuteSQL(oSQL) == CEnumerator.ReturnCode.Failed)
                    {
                        return eReturnCode;
                    }
                }
                #endregion "Scope execution"

                #region "Log entry"
                LogOperation(CEnumerator.DefectManagement.Operations.REMOVE_SNAG, "Snag '" + sRefNo + "' has been removed.", oSnagList.snagHeader.SNAG_ID.Value, CEnumerator.Modules.CALYPSODOCUMENTMANAGEMENT.GetHashCode());
                #endregion

                // From here the result stays Success. The later early return after a failed
                // DeleteFile, or an exception caught below, still returns Success, though both
                // skip the remaining steps.
                eReturnCode = CEnumerator.ReturnCode.Success;


                CNumberGenerator oNumGen = new CNumberGenerator(ref moBaton);
                // MarkDeletedNumbers receives the reference number that was read before the delete
                // batch ran.
                oNumGen.MarkDeletedNumbers(sRefNo, CEnumerator.Modules.CALYPSODOCUMENTMANAGEMENT.GetHashCode());

                // GetSchemaDeleteFile supplies the dataset shape that DeleteFile takes, with an
                // INPUT_MAIN table filled below.
                oDsDelFile = oDocumentObj.GetSchemaDeleteFile();
                #region Snag file delete request
                if (oDsData != null && oDsData.Tables.Count > 0 && oDsData.Tables[0].Rows.Count > 0)
                {
                    for (int iRowCount = 0; iRowCount < oDsData.Tables[0].Rows.Count; iRowCount++)
                    {
                        oNDr = null;
                        oNDr = oDsDelFile.Tables["INPUT_MAIN"].NewRow();
                        // Snag files take PROCESS_ID 1 to n, in row order.
                        oNDr["PROCESS_ID"] = iRowCount + 1;
                        oNDr["FILE_ID"] = oDsData.Tables[0].Rows[iRowCount]["FILE_ID"].ToString();
                        oDsDelFile.Tables["INPUT_MAIN"].Rows.Add(oNDr);
                        // AcceptChanges after each Add marks the new row as unchanged.
                        oDsDelFile.AcceptChanges();
                    }
                }
                #endregion

                #region Snag Comments file delete request
                if (oDsData != null && oDsData.Tables.Count > 0 && oDsData.Tables[1].Rows.Count > 0)
                {
                    for (int iRowCount = 0; iRowCount < oDsData.Tables[1].Rows.Count; iRowCount++)
                    {
                        oNDr = null;
                        oNDr = oDsDelFile.Tables["INPUT_MAIN"].NewRow();
                        // Comment files continue the numbering after the snag files: with 3 snag
                        // files and 2 comment files they get 4 and 5.
                        oNDr["PROCESS_ID"] = oDsData.Tables[0].Rows.Count + iRowCount + 1;
                        oNDr["FILE_ID"] = oDsData.Tables[1].Rows[iRowCount]["FILE_ID"].ToString();
                        oDsDelFile.Tables["INPUT_MAIN"].Rows.Add(oNDr);
                        oDsDelFile.AcceptChanges();
                    }
                }
                #endregion
                if (oDsDelFile.Tables.Count > 0 && oDsDelFile.Tables[0].Rows.Count > 0)
                {
                    // DeleteFile is called only when rows were queued, and a failure returns
                    // before the mail dispatch.
                    if (oDocumentObj.DeleteFile(oDsDelFile, false) != CEnumerator.ReturnCode.Success)
                    {
                        return eReturnCode;
                    }
                }
                if (oDsMailDetails != null && oDsMailDetails.Tables.Count > 0 && oDsMailDetails.Tables[0].Rows.Count > 0)
                {
                    CUtility oUtility = new CUtility(ref moBaton);
                    // The background CMail is built on the baton that CopyBaton returns, not on
                    // moBaton.
                    CBaton oThreadBaton = oUtility.CopyBaton(moBaton);

                    CMail oMailThread = new CMail(ref oThreadBaton);
                    // The task is started and not awaited, so the method returns before the mails
                    // go out, and this catch never sees errors raised inside it. oDsMailDetails is
                    // not cleared in finally, and the task reads that captured variable.
                    Task.Factory.StartNew(() =>
                    {
                        oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.NEWSNAG, ref oDsMailDetails, true, true);
                    });
                }
            }
            catch (Exception exc)
            {
                oError = new List<string>();
                oError.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CALYPSODEFECTMANAGEMENT, (int)CEnumerator.DefectManagement.DefectManagementMsg.PROCESS_FAIL, oError));
            }
            finally
            {
                // Runs on every exit, including the early returns, and closes the COMPILERSTART
                // diagnosis.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.COMPILEREND);
                oDiag = null;
                oDBManager = null;

                oError = null;
                oParameters = null;
                oSQL = null;
                oSQLList = null;
                oDocumentObj = null;
                oMailList = null;
                oMailRequest = null;

                oDsData = null;
                oDsDelFile = null;
                oDsResult = null;
                oNDr = null;
            }

            return eReturnCode;
        }
        #endregion
    }
}
