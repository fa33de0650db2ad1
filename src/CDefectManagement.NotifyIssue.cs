/*
 * Sends notification mail for one or more defect issues and then marks those issues as notified.
 * NotifyIssue reads the issue ids from the request and loads all of them in one query. The whole
 * request is rejected if any issue was already notified or is neither Submitted nor Approved. For
 * each issue it builds an approver mail (Submitted issues with an approver only) and a users mail,
 * and runs each group through a bulk send. From that result, rows without a BATCH_MAIL_ID are
 * mailed one by one and rows that share a BATCH_MAIL_ID are mailed as one summary, both on
 * background tasks. Outcomes are reported through moBaton.Messages and ProcessStatus; the returned
 * DataResponse carries nothing set here.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_DataContract.Mail;
using Wrench_DataContract.Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CDefectManagement
    {
        /// <summary>
        /// Method to notify the Approver about the requested Issue.
        /// </summary>
        public DataResponse NotifyIssue(DataRequest oGetDataRequest)
        {
            // Constructed before the try block, so a failure here leaves the method without
            // running the catch or finally below.
            CDiagnostics diag = new CDiagnostics(ref moBaton);
            CDBManager dbm = null;
            List<string> sbpParms = null;
            List<string> oParms = null;
            DataResponse oResponse = null;
            string sIssueId = string.Empty;
            List<int> lstIssueId = null;
            DataSet dsIssue = null;
            MailList mailList = null;
            MailRequest mailRequest = null;
            DataSet ds = null;
            CMail oMail = null;
            // Numbers each framed mail request, starting at 1, so every MailList in the run gets a
            // distinct PROCESS_ID. It is reset to 1 later for each new input table.
            int PROCESS_ID = 1;
            // Collects the framed approver mails. After the users mails are merged in, it holds
            // every framed mail and drives the rest of the method.
            DataSet dsNotifyMail = new DataSet();
            // Collects the framed users mails until they are bulk-sent and merged into
            // dsNotifyMail.
            DataSet dsUpdateMail = new DataSet();
            DataRow[] drMail = null;
            DataSet oDsMailSchema = null;
            DataRow dr = null;
            List<int> mailIDs = null;
            // Gathers one framed summary mail per distinct BATCH_MAIL_ID for the final background
            // send.
            DataSet oDsBulkMail = new DataSet();
            DataSet dsMail = null;
            DataSet dsMailIssue = null;
            CUtility oUtility = null;
            CTools oTools = null;

            try
            {
                diag.WrenchDiagnosis();
                oResponse = new DataResponse();
                dbm = new CDBManager(ref moBaton);
                lstIssueId = new List<int>();
                oUtility = new CUtility(ref moBaton);
                oMail = new CMail(ref moBaton);
                oTools = new CTools(ref moBaton);
                // A null request throws here. The catch block then records the Notification
                // message with this text as its parameter, instead of returning the DataIssue
                // message directly.
                if (oGetDataRequest == null)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DEFECT, (int)CEnumerator.Issue.DefectData.DataIssue, null));
                }
                for (int i = 0; i < oGetDataRequest.objectProperties.Count; i++)
                {
                    // The property name is compared case-insensitively, so "issue_id" also
                    // matches. Several ISSUE_ID entries add their ids to the same list.
                    if (oGetDataRequest.objectProperties[i].PROPERTY is string && oGetDataRequest.objectProperties[i].PROPERTY.ToUpper().Equals("ISSUE_ID"))
                    {
                        if (oGetDataRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                        {
                            lstIssueId.AddRange(oGetDataRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<int>>());
                        }
                    }

                }

                // With no ids, the request fails before any database call.
                if (lstIssueId.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DEFECT, (int)CEnumerator.Issue.DefectData.DataIssue, null));
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failed;
                    return oResponse;
                }

                if(lstIssueId.Count > 0)
                {
                    // Duplicates are dropped before joining. For ids [12, 7, 12] the result is
                    // "12,7". The same string is used by the detail query and by the final status
                    // update.
                    sIssueId = string.Join(",", lstIssueId.Select(x => { return x; }).Distinct().ToArray());
                }
                
                sbpParms = new List<string>();
                sbpParms.Add(sIssueId);

                dsIssue = new DataSet();
                // One query loads every requested issue. If it returns no rows, nothing is mailed
                // and the method ends with IssueNotifyFailed below.
                dsIssue = dbm.GetData(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.DEFECT, (int)CEnumerator.Issue.GetIssueNotifyDetails, sbpParms), false);

                if (dsIssue != null && dsIssue.Tables.Count > 0 && dsIssue.Tables[0].Rows.Count > 0)
                {
                    // Filter for Notification Status
                    var issueNotify = dsIssue.Tables[0].Select("NOTIFICATION_STATUS = 1");
                    // A single already-notified issue rejects the whole batch, so no mail is sent
                    // for any id. The update at the end sets this status to 1, so repeating the
                    // call for the same issue stops here.
                    if (issueNotify.Length > 0)
                    {
                        //Notification already sent
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DEFECT, (int)CEnumerator.Issue.NotifyIssue, null));
                        moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failed;
                        return oResponse;
                    }

                    // Filter for Issue Status
                    var issue = dsIssue.Tables[0].Select("ISSUE_STATUS NOT IN ( " + (int)CEnumerator.Issue.IssueStatus.Submitted + " , " + (int)CEnumerator.Issue.IssueStatus.Approved + " ) ");

                    // Any issue whose status is not Submitted or Approved fails the whole request,
                    // so the loop below only sees those two statuses.
                    if(issue.Length > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DEFECT, (int)CEnumerator.Issue.ApproveStatus, null));
                        moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failed;
                        return oResponse;
                    }
                    
                     // Each row takes at most one of the two status branches. A Submitted row can
                     // produce up to two mails and an Approved row at most one.
                     for (int i = 0; i < dsIssue.Tables[0].Rows.Count; i++)
                    {
                        if (Convert.ToInt32(dsIssue.Tables[0].Rows[i][CIssue.ISSUE_STATUS.ToString()]) == (int)CEnumerator.Issue.IssueStatus.Submitted)//1
                        {
                            // An empty or DBNull APPROVER gives an empty string here, so no
                            // approver mail is built. The users mail further down still runs for
                            // that issue.
                            if (dsIssue.Tables[0].Rows[i][CIssue.APPROVER.ToString()].ToString().Length > 0)
                            {
                                #region side 1
                                    // Each mail request carries exactly one MailList with a single
                                    // recipient, the approver, addressed as To.
                                    mailList = new MailList();
                                    mailRequest = new MailRequest();
                                    mailRequest.mailList = new List<MailList>();
                                    mailList.PROCESS_ID = PROCESS_ID;
                                    mailList.mailHeader = new MailHeader
                                    {
                                        OBJECT_ID = new List<int> { Convert.ToInt32(dsIssue.Tables[0].Rows[i][CIssue.ISSUE_ID.ToString()]) },
                                        OPERATION_ID = (int)CEnumerator.Mail.Operations.IssueManagement,
                                        SUB_OPERATION_ID = (int)CEnumerator.Issue.MailOperations.NotifyIssueApprover,
                                        EXT_MAIL_TYPE = (int)CEnumerator.Mail.MailOperationType.SendFromPlatform,
                                        CONTENT_TYPE = (int)CEnumerator.Mail.MailContentType.Content
                                    };

                                    mailList.mailInternalUsers = new List<MailInternalUser>();
                                    mailList.mailInternalUsers.Add(new MailInternalUser { USER_ID = Convert.ToInt32(dsIssue.Tables[0].Rows[i][CIssue.APPROVER.ToString()]), MAIL_MODE = (int)CEnumerator.Mail.MailUserType.To });
                                    mailRequest.mailList.Add(mailList);
                                
                                    ds = new DataSet();
                                    // Framed rows are kept only when framing succeeds. A failure
                                    // drops that one mail and the loop carries on.
                                    if (oMail.FrameMailStructure(mailRequest, ref ds) == CEnumerator.ReturnCode.Success)
                                    {
                                        dsNotifyMail.Merge(ds);
                                    }
                                    // The counter advances even when framing failed. For example,
                                    // an issue with an approver and users takes numbers 1 and 2,
                                    // and the next issue starts at 3.
                                    PROCESS_ID++;
                                #endregion
                            }
                            #region side 2
                                sbpParms = new List<string>();
                                // Both users-mail queries pass the issue id followed by an empty
                                // second parameter.
                                sbpParms.Add(dsIssue.Tables[0].Rows[i][CIssue.ISSUE_ID.ToString()].ToString());
                                sbpParms.Add("");

                                dsMailIssue = new DataSet();
                                dsMailIssue = dbm.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.DEFECT, (int)CEnumerator.Issue.GetNotifyIssueMailUsers, sbpParms),"USER_ID"), false);

                                if (dsMailIssue != null && dsMailIssue.Tables.Count > 0 && dsMailIssue.Tables[0].Rows.Count > 0)
                                {
                                    // Field<int> needs USER_ID to be a non-null integer column,
                                    // otherwise it throws and the request ends in the catch block.
                                    // All users returned for the issue go into one mail as To
                                    // recipients.
                                    List<MailInternalUser> issueUsers = dsMailIssue.Tables[0].AsEnumerable().Select(row => new MailInternalUser { USER_ID = row.Field<int>("USER_ID"), MAIL_MODE = (int)CEnumerator.Mail.MailUserType.To }).ToList();

                                    mailList = new MailList();
                                    mailRequest = new MailRequest();
                                    mailRequest.mailList = new List<MailList>();
                                    mailList.PROCESS_ID = PROCESS_ID;
                                    mailList.mailHeader = new MailHeader
                                    {
                                        OBJECT_ID = new List<int> { Convert.ToInt32(dsIssue.Tables[0].Rows[i][CIssue.ISSUE_ID.ToString()]) },
                                        OPERATION_ID = (int)CEnumerator.Mail.Operations.IssueManagement,
                                        SUB_OPERATION_ID = (int)CEnumerator.Issue.MailOperations.NotifyIssueUsers,
                                        EXT_MAIL_TYPE = (int)CEnumerator.Mail.MailOperationType.SendFromPlatform,
                                        CONTENT_TYPE = (int)CEnumerator.Mail.MailContentType.Content
                                    };

                                    mailList.mailInternalUsers = new List<MailInternalUser>();
                                    mailList.mailInternalUsers.AddRange(issueUsers);
                                    mailRequest.mailList.Add(mailList);
                                    
                                    ds = new DataSet();
                                    if (oMail.FrameMailStructure(mailRequest, ref ds) == CEnumerator.ReturnCode.Success)
                                    {
                                        dsUpdateMail.Merge(ds);
                                    }
                                    // Advanced only when users were found, so issues without users
                                    // take no number.
                                    PROCESS_ID++;
                                }
                            #endregion
                        }

                        // Approved issues get only the users mail. Their approver is not mailed
                        // again.
                        if (Convert.ToInt32(dsIssue.Tables[0].Rows[i][CIssue.ISSUE_STATUS.ToString()]) == (int)CEnumerator.Issue.IssueStatus.Approved)
                        {
                            #region side 2
                                sbpParms = new List<string>();
                                sbpParms.Add(dsIssue.Tables[0].Rows[i][CIssue.ISSUE_ID.ToString()].ToString());
                                sbpParms.Add("");

                                dsMailIssue = new DataSet();
                                dsMailIssue = dbm.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.DEFECT, (int)CEnumerator.Issue.GetNotifyIssueMailUsers, sbpParms), "USER_ID"), false);

                                if (dsMailIssue != null && dsMailIssue.Tables.Count > 0 && dsMailIssue.Tables[0].Rows.Count > 0)
                                {
                                    List<MailInternalUser> issueUsers = dsMailIssue.Tables[0].AsEnumerable().Select(row => new MailInternalUser { USER_ID = row.Field<int>("USER_ID"), MAIL_MODE = (int)CEnumerator.Mail.MailUserType.To }).ToList();

                                    mailList = new MailList();
                                    mailRequest = new MailRequest();
                                    mailRequest.mailList = new List<MailList>();
                                    mailList.PROCESS_ID = PROCESS_ID;
                                    mailList.mailHeader = new MailHeader
                                    {
                                        OBJECT_ID = new List<int> { Convert.ToInt32(dsIssue.Tables[0].Rows[i][CIssue.ISSUE_ID.ToString()]) },
                                        OPERATION_ID = (int)CEnumerator.Mail.Operations.IssueManagement,
                                        SUB_OPERATION_ID = (int)CEnumerator.Issue.MailOperations.NotifyIssueUsers,
                                        EXT_MAIL_TYPE = (int)CEnumerator.Mail.MailOperationType.SendFromPlatform,
                                        CONTENT_TYPE = (int)CEnumerator.Mail.MailContentType.Content
                                    };

                                    mailList.mailInternalUsers = new List<MailInternalUser>();
                                    mailList.mailInternalUsers.AddRange(issueUsers);
                                    mailRequest.mailList.Add(mailList);
                                
                                    ds = new DataSet();
                                    // Approved-issue mails go into the same dsUpdateMail as the
                                    // Submitted users mails. They are sent together below.
                                    if (oMail.FrameMailStructure(mailRequest, ref ds) == CEnumerator.ReturnCode.Success)
                                    {
                                        dsUpdateMail.Merge(ds);
                                    }
                                    PROCESS_ID++;
                                }
                            #endregion
                        }
                    }
                    // All later steps read only Tables[0] of each mail set.
                    if(dsNotifyMail != null && dsNotifyMail.Tables.Count > 0 && dsNotifyMail.Tables[0].Rows.Count > 0)
                    {
                        //Create a Batch Key if it's not available
                        if (!dsNotifyMail.Tables[0].Columns.Contains("BATCH_MAIL_ID"))
                        {
                            // The column is added empty, so the bulk call and the null and
                            // non-null filters below can rely on it existing.
                            dsNotifyMail.Tables[0].Columns.Add("BATCH_MAIL_ID", typeof(int));
                        }

                        // The set is passed by ref, and later steps read MAIL_ID and BATCH_MAIL_ID
                        // from the table as it stands after this call. A failure returns at once,
                        // before the users mails are sent.
                        if (oMail.MailOperationsBulk(CEnumerator.Mail.Operations.SendMailAsMailBeeObject, ref dsNotifyMail, true, false) != CEnumerator.ReturnCode.Success)
                        {
                            // A message already recorded by the mail layer is kept, and the
                            // generic count error is added only when none exists.
                            if (moBaton.Messages.Count <= 0)
                                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MAIL, (int)CEnumerator.Mail.Mail.MailCountError, null));
                            moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failed;
                            return oResponse;
                        }
                        if (!dsNotifyMail.Tables[0].Columns.Contains("SUB_OPERATION_ID"))
                        {
                            DataColumn dc = new DataColumn("SUB_OPERATION_ID", typeof(int));
                            // Rows already in the table take the default when the column is added.
                            // This tags every approver row, so the summary step can still tell it
                            // apart after the merge.
                            dc.DefaultValue = (int)CEnumerator.Issue.MailOperations.NotifyIssueApprover;
                            dsNotifyMail.Tables[0].Columns.Add(dc);
                        }
                    }
                    if (dsUpdateMail != null && dsUpdateMail.Tables.Count > 0 && dsUpdateMail.Tables[0].Rows.Count > 0)
                    {
                        if (!dsUpdateMail.Tables[0].Columns.Contains("BATCH_MAIL_ID"))
                        {
                            // Same preparation as for the approver set. This set is sent even when
                            // no approver mail was framed.
                            dsUpdateMail.Tables[0].Columns.Add("BATCH_MAIL_ID", typeof(int));
                        }

                        if (oMail.MailOperationsBulk(CEnumerator.Mail.Operations.SendMailAsMailBeeObject, ref dsUpdateMail, true, false) != CEnumerator.ReturnCode.Success)
                        {
                            if (moBaton.Messages.Count <= 0)
                                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MAIL, (int)CEnumerator.Mail.Mail.MailCountError, null));
                            moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failed;
                            return oResponse;
                        }
                        if (!dsUpdateMail.Tables[0].Columns.Contains("SUB_OPERATION_ID"))
                        {
                            DataColumn dc = new DataColumn("SUB_OPERATION_ID", typeof(int));
                            // Tags every users-mail row with the users sub-operation, for the same
                            // reason as the approver tag above.
                            dc.DefaultValue = (int)CEnumerator.Issue.MailOperations.NotifyIssueUsers;
                            dsUpdateMail.Tables[0].Columns.Add(dc);
                        }

                        // After this merge, dsNotifyMail holds both kinds of rows, each keeping
                        // its own SUB_OPERATION_ID.
                        dsNotifyMail.Merge(dsUpdateMail);
                    }

                    if (dsNotifyMail != null && dsNotifyMail.Tables.Count > 0 && dsNotifyMail.Tables[0].Rows.Count > 0)
                    {
                        //Record that does not have BATHC_MAIL_ID
                        drMail = dsNotifyMail.Tables[0].Select("BATCH_MAIL_ID IS NULL");
                        // Rows still without a batch id are mailed individually, one input row per
                        // MAIL_ID.
                        if (drMail != null && drMail.Length > 0)
                        {
                            // GetInputSchema fills oDsMailSchema by ref, and the loop below needs
                            // its TABLE_INPUT_MAIN table.
                            oMail.GetInputSchema(CEnumerator.Mail.Operations.SendMailAsMailBeeEmail, ref oDsMailSchema);
                            PROCESS_ID = 1;
                            for (int i = 0; i < drMail.Length; i++)
                            {
                                dr = oDsMailSchema.Tables[CMail.TABLE_INPUT_MAIN].NewRow();
                                dr["PROCESS_ID"] = PROCESS_ID;
                                dr["MAIL_ID"] = drMail[i]["MAIL_ID"].ToString();
                                dr["SEND_RECEIVE"] = CEnumerator.Mail.MailOperationType.SendFromPlatform;
                                dr["EXT_MAIL_TYPE"] = (int)CEnumerator.Mail.MailOperationType.SendFromLogin;
                                oDsMailSchema.Tables[CMail.TABLE_INPUT_MAIN].Rows.Add(dr);

                                PROCESS_ID++;
                            }

                            // The background CMail gets the baton returned by CopyBaton rather
                            // than moBaton itself.
                            var oCUtility1 = new CUtility(ref moBaton);
                            var oMailbaton1 = oCUtility1.CopyBaton(moBaton);
                            var oMailThread = new CMail(ref oMailbaton1);
                            // The task is not awaited. The status update and the return below can
                            // happen before these mails go out, and a failure inside the task does
                            // not change this call's ProcessStatus.
                            System.Threading.Tasks.Task.Factory.StartNew(() =>
                            {
                                oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.SendMailAsMailBeeEmail, ref oDsMailSchema, true, true);
                            });
                        }
                        //BATCH_MAIL_ID IS NOT NULL
                        mailIDs = new List<int>();
                            // Reading the column as int? skips rows whose batch id is null, so the
                            // Field<int> that follows does not meet a null. Duplicates are
                            // dropped, giving one summary per batch.
                            mailIDs = dsNotifyMail.Tables[0].AsEnumerable().Where(row => row.Field<int?>("BATCH_MAIL_ID") != null)
                                    .Select(row => row.Field<int>("BATCH_MAIL_ID")).Distinct().ToList();
                                if(mailIDs.Count > 0)
                                {
                                    PROCESS_ID = 1;
                                    for (int i = 0; i < mailIDs.Count; i++)
                                    {
                                        // Builds a filter from the integer id, for example
                                        // "BATCH_MAIL_ID = 7". Two rows tagged 7 and one tagged 9
                                        // give two summaries, the first with both rows'
                                        // OBJECT_IDs.
                                        drMail = dsNotifyMail.Tables[0].Select("BATCH_MAIL_ID = " + mailIDs[i] + "");
                                        if (drMail != null && drMail.Length > 0)
                                        {
                                            List<int> objID = new List<int>();
                                            for (int j = 0; j < drMail.Length; j++)
                                            {
                                                objID.Add(Convert.ToInt32(drMail[j]["OBJECT_ID"]));
                                            }

                                            mailList = new MailList();
                                            mailRequest = new MailRequest();
                                            mailRequest.mailList = new List<MailList>();
                                            mailList.PROCESS_ID = PROCESS_ID;
                                            // One summary mail lists every issue in the batch. Its
                                            // SUB_OPERATION_ID comes from the group's first row,
                                            // and it uses summary content sent from the login.
                                            mailList.mailHeader = new MailHeader
                                            {

                                                OBJECT_ID = objID,
                                                OPERATION_ID = (int)CEnumerator.Mail.Operations.IssueManagement,
                                                SUB_OPERATION_ID = Convert.ToInt32(drMail[0]["SUB_OPERATION_ID"]),
                                                EXT_MAIL_TYPE = (int)CEnumerator.Mail.MailOperationType.SendFromLogin,
                                                CONTENT_TYPE = (int)CEnumerator.Mail.MailContentType.Summary
                                            };
                                            mailRequest.mailList.Add(mailList);

                                            ds = new DataSet();
                                            // The framed table must contain BATCH_MAIL_ID, or
                                            // Columns.Remove throws ArgumentException and the
                                            // request ends in the catch block. After the removal
                                            // the column is re-added with the group's batch id as
                                            // default, so every framed row carries that id.
                                            if (oMail.FrameMailStructure(mailRequest, ref ds) == CEnumerator.ReturnCode.Success)
                                            {
                                                //Since we are doing it first as part of Direct Mail we need to remove the column
                                                ds.Tables[0].Columns.Remove("BATCH_MAIL_ID");
                                                
                                                //If there is no Batch ID then create the column
                                                if (!ds.Tables[0].Columns.Contains("BATCH_MAIL_ID"))
                                                {
                                                    DataColumn dc = new DataColumn("BATCH_MAIL_ID", typeof(int));
                                                    dc.DefaultValue = Convert.ToInt32(drMail[0]["BATCH_MAIL_ID"]);
                                                    ds.Tables[0].Columns.Add(dc);
                                                }
                                                oDsBulkMail.Merge(ds);
                                            }
                                            // Advanced only for groups that actually had rows.
                                            PROCESS_ID++;
                                        }
                                    }
                                    // Runs only when at least one batch id exists. The summaries
                                    // are sent through the application on a second unawaited task
                                    // with its own baton from CopyBaton.
                                    var oCUtility = new CUtility(ref moBaton);
                                    var oMailbaton = oCUtility.CopyBaton(moBaton);
                                    var oMailThread = new CMail(ref oMailbaton);
                                    System.Threading.Tasks.Task.Factory.StartNew(() =>
                                    {
                                        oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.SendMailViaApplication, ref oDsBulkMail, true, true);
                                    });
                                }
                    }
                }

                // Runs whenever any mail was framed, even if sending happened only on the
                // background tasks. An empty set, including the case where no issues were found,
                // ends with IssueNotifyFailed.
                if (dsNotifyMail != null && dsNotifyMail.Tables.Count > 0 && dsNotifyMail.Tables[0].Rows.Count > 0)
                {
                    dsMail = new DataSet();

                    // Sets the same NOTIFICATION_STATUS value that the earlier duplicate check
                    // filters on.
                    CSQLManager.MakeParm(ref dsMail, CIssue.NOTIFICATION_STATUS.ToString(), CEnumerator.DBManager.DataTypes.CharacterR12, "1", CEnumerator.DBManager.DBOperators.Equal);
                    // The sent-on time is taken with millisecond accuracy at the moment of the
                    // update, not when the background mails finish.
                    CSQLManager.MakeParm(ref dsMail, CIssue.NOTIFICATION_SENT_ON.ToString(), CEnumerator.DBManager.DataTypes.TimeStamp, oTools.GetDate(CEnumerator.TimeAccuracy.Milliseconds, false, CEnumerator.Utilities.CustomDateFormat.ForCompare), CEnumerator.DBManager.DBOperators.Equal);
                
                    sbpParms = new List<string>();
                    // The SET clause is built with the client time zone. The id list covers every
                    // requested issue, including ones for which no mail was framed.
                    sbpParms.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsMail));
                    sbpParms.Add(sIssueId);

                    //Update the Notification Status on Issue Table
                    if((int)dbm.ExecuteSQL(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.DEFECT, (int)CEnumerator.Issue.UpdateSetIssueNotifyStatus, sbpParms)) == (int)CEnumerator.ReturnCode.Error)
                    {
                        // A failed update reports the DataIssue message, although mails may
                        // already have gone out by this point.
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DEFECT, (int)CEnumerator.Issue.DefectData.DataIssue, null));
                        moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failed;
                        return oResponse;
                    }
                }
                else
                {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DEFECT, (int)CEnumerator.Issue.IssueNotifyFailed, null));
                        moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failed;
                        return oResponse;
                }

                // Success is set only after the status update. It does not cover the outcome of
                // the background sends.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Success;
            }
            catch (Exception oException)
            {
                // The exception text is passed into the Notification message. ProcessStatus is not
                // changed here, so it keeps whatever value it had when the exception was thrown.
                oParms = new List<string>();
                oParms.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DEFECT, (int)CEnumerator.Issue.Notification, oParms));
            }
            finally
            {
                // Runs on every early return as well, closing the diagnostics opened at the start
                // of the try block.
                diag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BackFromMethod);
                diag = null;
                dbm = null;
                oParms = null;
                sbpParms = null;
            }
            // Reached after a caught exception. The early returns hand back the same empty
            // response object.
            return oResponse;
        }
    }
}
