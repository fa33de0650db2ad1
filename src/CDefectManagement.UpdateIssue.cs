/*
 * Updates an existing defect-management issue from an IssueList. It validates the input, then
 * builds one list of SQL statements for the issue header and for the user, image, document,
 * attachment and task links, and runs the whole list in a single ExecuteSQL call. New image and
 * attachment files are stored through CDocument before that call; custom properties are saved and
 * the update is logged after it. Files removed from the issue are then deleted in one DeleteFile
 * call, and, depending on the issue's stored status, notification mails are framed and handed to a
 * background task. IsFileLinkedToIssue decides whether a removed file is still recorded against
 * the issue and so should be queued for deletion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Threading.Tasks;
using Wrench_Shared;
using Wrench_DataContract;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_DataContract.Mail;
using Wrench_DataContract.CustomProperties;
using DataContract = Wrench_DataContract;

namespace PelvaNix
{
    /// <summary>
    /// Main logic class for Issues
    /// </summary>
    public partial class CDefectManagement
    {
        #region Update Issue

        /// <summary>
        ///  To Edit Issue Details
        /// </summary>
        /// <param name="oIssueList">Issue details</param>
        /// <returns>ReturnCode</returns>
        public CEnumerator.ReturnCode UpdateIssue(DataContract.DefectManagement.IssueList oIssueList)
        {
            #region Variable Declaration

            // Diagnosis starts at ClassStart inside the try and ends at ClassEnd in the finally
            // block, so every exit records the end, early returns included.
            CDiagnostics diagonostic = new(ref moBaton);
            // Starts as GeneralError, so every early return before the success point reports
            // failure. It becomes Success only after the batch, the custom properties and the log
            // entry are done.
            CEnumerator.ReturnCode returnCode = CEnumerator.ReturnCode.GeneralError;

            CDBManager DBManager = null;
            List<string> loUserInfo = null;
            List<string> Sqllst = null;
            CTools oTools = null;
            DataSet IssueDataSet = null;
            int i = -1;
            int _iRow = -1;
            CDocument oDocument = null;
            DataSet oData = null;
            List<string> lstParams = null;
            List<DataContract.DefectManagement.IssueResolveUser> lstResolveUsers = null;
            List<DataContract.DefectManagement.IssueResolveUser> lstInspUsers = null;
            List<DataContract.DefectManagement.IssueNotificationUser> lstNotifyUsers = null;
            List<DataContract.DefectManagement.IssueNotificationUser> lstNotifyStatusUsers = null;
            List<DataContract.DefectManagement.IssueClosureUser> lstClosureUsers = null;
            List<DataContract.DefectManagement.IssueClosureUser> lstClosureStatusUsers = null;
            List<DataContract.DefectManagement.IssueImage> lstIssueImages = null;
            List<DataContract.DefectManagement.IssueImage> lstStatusIssueImages = null;
            List<DataContract.DefectManagement.IssueDocument> lstStatusDocIssueDocuments = null;
            List<DataContract.DefectManagement.IssueDocument> lstIssueDocuments = null;
            List<DataContract.DefectManagement.IssueFile> lstIssueAttachments = null;
            List<DataContract.DefectManagement.IssueFile> lstIssueAttachmentsStatus = null;
            // Collects the IDs of files to delete physically once the database batch has run. It
            // is filled from removed images and removed attachments, and duplicates are dropped
            // before use.
            List<int> lstDeleteIssueFiles = null;
            DataSet deleteIssueDataSet = null;
            DataRow dr = null;
            MailList mailInput = null;
            MailRequest mailRequest = null;
            DataSet oDsMailDetails = null;
            CMail oMail = null;
            // oMail frames the mail structure here. oMailThread is a second CMail built on a
            // copied baton and runs the bulk send in the background.
            CMail oMailThread = null;

            DataSet CheIssueStatusData = null;
            int iStatusCheck = -1;
            // Set whenever a mail list entry is added, and checked before FrameMailStructure is
            // called.
            bool blnMailAdded = false;
            // Running PROCESS_ID for mail list entries. It starts at 1 and goes up by one after
            // each entry is added.
            int iProcessId = 1;

            // Approver stored before this update. It stays -1 when the input carries no APPROVER,
            // because the lookup below is then skipped.
            int iApproverOld = -1;

            string sIssueRefNumber = string.Empty;

            List<DataContract.DefectManagement.IssueTask> lstStatusTaskIssueTask = null;
            List<DataContract.DefectManagement.IssueTask> lstTaskIssueTask = null;

            // Used only when the input carries custom properties, after the main batch has been
            // executed.
            CCustomProperties pCP = new(ref moBaton);
            CustomProperty oCustomProperty = null;

            #endregion

            try
            {
                #region Trigger Diagnosis

                diagonostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ClassStart);

                #endregion

                // Initialize objects
                DBManager = new CDBManager(ref moBaton);

                oTools = new CTools(ref moBaton);

                oDocument = new CDocument(ref moBaton);

                oMail = new CMail(ref moBaton);

                // A null input adds an Invalid_Input message and returns GeneralError. Otherwise
                // ValidateUpdateIssue must pass; a GeneralError from it also returns GeneralError,
                // with no further message added here.
                if (oIssueList == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECT, 2, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Invalid_Input);
                    return returnCode;
                }
                else if (ValidateUpdateIssue(oIssueList) == CEnumerator.ReturnCode.GeneralError)
                    return returnCode;

                Sqllst = new List<string>();

                lstDeleteIssueFiles = new List<int>();

                // ISSUE_ID is read with .Value. A missing ID would throw
                // InvalidOperationException, which the catch block records as a message while
                // returnCode stays GeneralError.
                int issueID = oIssueList.issueHeader.ISSUE_ID!.Value;
                // The old approver must be read before the batch runs, because the header update
                // overwrites APPROVER. The mail step later compares the new value against this
                // one.
                if (oIssueList.issueHeader.APPROVER != null)
                {
                    IssueDataSet = new DataSet();
                    CSQLManager.MakeParm(ref IssueDataSet, "ISSUE_ID", CEnumerator.DBManager.DataTypes.Integer, issueID.ToString(), CEnumerator.DBManager.DBOperators.IS);
                    // GetFieldValue writes the stored APPROVER of this issue into iApproverOld by
                    // reference, using the single ISSUE_ID condition built just above.
                    DBManager.GetFieldValue("ISSUE_HDR", "APPROVER", ref iApproverOld, IssueDataSet);
                    IssueDataSet = null;
                }

                // Fresh parameter set for the SET clause. A header column is added only when the
                // input supplies it, so omitted fields keep their stored values.
                IssueDataSet = new DataSet();

                // These two string fields are skipped when empty as well as when null. Location,
                // remarks, penalty and root cause are checked only for null, so an empty string is
                // written for them.
                if (!string.IsNullOrEmpty(oIssueList.issueHeader.ISSUE_REF_NO))
                    CSQLManager.MakeParm(ref IssueDataSet, "ISSUE_REF_NO", CEnumerator.DBManager.DataTypes.String, oIssueList.issueHeader.ISSUE_REF_NO, CEnumerator.DBManager.DBOperators.IS);

                if (!string.IsNullOrEmpty(oIssueList.issueHeader.ISSUE_DESCRIPTION))
                    CSQLManager.MakeParm(ref IssueDataSet, "ISSUE_DESCRIPTION", CEnumerator.DBManager.DataTypes.String, oIssueList.issueHeader.ISSUE_DESCRIPTION, CEnumerator.DBManager.DBOperators.IS);

                if (oIssueList.issueHeader.DEFECT_CATEGORY_ID != null)
                    CSQLManager.MakeParm(ref IssueDataSet, "DEFECT_CATEGORY_ID", CEnumerator.DBManager.DataTypes.Integer, oIssueList.issueHeader.DEFECT_CATEGORY_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.IS);

                if (oIssueList.issueHeader.ORIGIN_ID != null)
                    CSQLManager.MakeParm(ref IssueDataSet, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.Integer, oIssueList.issueHeader.ORIGIN_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.IS);

                if (oIssueList.issueHeader.ORD_AREA_ID != null)
                    CSQLManager.MakeParm(ref IssueDataSet, "ORD_AREA_ID", CEnumerator.DBManager.DataTypes.Integer, oIssueList.issueHeader.ORD_AREA_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.IS);

                if (oIssueList.issueHeader.ISSUE_LOCATION != null)
                    CSQLManager.MakeParm(ref IssueDataSet, "ISSUE_LOCATION", CEnumerator.DBManager.DataTypes.String, oIssueList.issueHeader.ISSUE_LOCATION, CEnumerator.DBManager.DBOperators.IS);

                if (oIssueList.issueHeader.ISSUE_PRIORITY != null)
                    CSQLManager.MakeParm(ref IssueDataSet, "ISSUE_PRIORITY", CEnumerator.DBManager.DataTypes.Integer, oIssueList.issueHeader.ISSUE_PRIORITY.Value.ToString(), CEnumerator.DBManager.DBOperators.IS);

                // Date fields are passed as text with the Time data type; how that text is
                // converted is left to CSQLManager.
                if (oIssueList.issueHeader.TARGET_DATE != null)
                    CSQLManager.MakeParm(ref IssueDataSet, "TARGET_DATE", CEnumerator.DBManager.DataTypes.Time, oIssueList.issueHeader.TARGET_DATE.Value.ToString(), CEnumerator.DBManager.DBOperators.IS);

                if (oIssueList.issueHeader.ISSUE_REMARKS != null)
                    CSQLManager.MakeParm(ref IssueDataSet, "ISSUE_REMARKS", CEnumerator.DBManager.DataTypes.String, oIssueList.issueHeader.ISSUE_REMARKS, CEnumerator.DBManager.DBOperators.IS);

                if (oIssueList.issueHeader.SEVERITY != null)
                    CSQLManager.MakeParm(ref IssueDataSet, "SEVERITY", CEnumerator.DBManager.DataTypes.Integer, oIssueList.issueHeader.SEVERITY.Value.ToString(), CEnumerator.DBManager.DBOperators.IS);

                if (oIssueList.issueHeader.APPROVER != null)
                    CSQLManager.MakeParm(ref IssueDataSet, "APPROVER", CEnumerator.DBManager.DataTypes.Integer, oIssueList.issueHeader.APPROVER.Value.ToString(), CEnumerator.DBManager.DBOperators.IS);

                if (oIssueList.issueHeader.SPECIALISATION_ID != null)
                    CSQLManager.MakeParm(ref IssueDataSet, "SPECIALISATION_ID", CEnumerator.DBManager.DataTypes.Integer, oIssueList.issueHeader.SPECIALISATION_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.IS);

                if (oIssueList.issueHeader.VENDOR_ID != null)
                    CSQLManager.MakeParm(ref IssueDataSet, "VENDOR_ID", CEnumerator.DBManager.DataTypes.Integer, oIssueList.issueHeader.VENDOR_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.IS);

                if (oIssueList.issueHeader.BOQ_ITEM_ID != null)
                    CSQLManager.MakeParm(ref IssueDataSet, "BOQ_ITEM_ID", CEnumerator.DBManager.DataTypes.Integer, oIssueList.issueHeader.BOQ_ITEM_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.IS);

                if (oIssueList.issueHeader.CREATED_ON != null)
                    CSQLManager.MakeParm(ref IssueDataSet, "CREATED_ON", CEnumerator.DBManager.DataTypes.Time, oIssueList.issueHeader.CREATED_ON.Value.ToString(), CEnumerator.DBManager.DBOperators.IS);

                if (oIssueList.issueHeader.PENALTY != null)
                    CSQLManager.MakeParm(ref IssueDataSet, "PENALTY", CEnumerator.DBManager.DataTypes.String, oIssueList.issueHeader.PENALTY, CEnumerator.DBManager.DBOperators.IS);

                if (oIssueList.issueHeader.ROOT_CAUSE != null)
                    CSQLManager.MakeParm(ref IssueDataSet, "ROOT_CAUSE", CEnumerator.DBManager.DataTypes.String, oIssueList.issueHeader.ROOT_CAUSE, CEnumerator.DBManager.DBOperators.IS);

                // These three fields call ToString on the nullable itself rather than on .Value.
                // For a non-null value this gives the same text.
                if (oIssueList.issueHeader.COMPLIANCE_DURATION != null)
                    CSQLManager.MakeParm(ref IssueDataSet, "COMPLIANCE_DURATION", CEnumerator.DBManager.DataTypes.Decimal, oIssueList.issueHeader.COMPLIANCE_DURATION.ToString(), CEnumerator.DBManager.DBOperators.IS);

                if (oIssueList.issueHeader.COMPLIANCE_DURATION_TYPE != null)
                    CSQLManager.MakeParm(ref IssueDataSet, "COMPLIANCE_DURATION_TYPE", CEnumerator.DBManager.DataTypes.Integer, oIssueList.issueHeader.COMPLIANCE_DURATION_TYPE.ToString(), CEnumerator.DBManager.DBOperators.IS);

                if (oIssueList.issueHeader.PARENT_TASK_ID != null)
                    CSQLManager.MakeParm(ref IssueDataSet, "PARENT_TASK_ID", CEnumerator.DBManager.DataTypes.Integer, oIssueList.issueHeader.PARENT_TASK_ID.ToString(), CEnumerator.DBManager.DBOperators.IS);

                // The edit-audit columns are always set: the current user and a second-accurate
                // timestamp from GetDate. This means the SET clause is never empty, even when no
                // other header field was sent.
                CSQLManager.MakeParm(ref IssueDataSet, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.Integer, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.IS);
                CSQLManager.MakeParm(ref IssueDataSet, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.Time, oTools.GetDate(CEnumerator.TimeAccuracy.Second, false), CEnumerator.DBManager.DBOperators.IS);

                //  formulate update headers query
                lstParams = new List<string>();
                // Query 1005 takes the SET clause, rendered for the client time zone, and the
                // issue ID. It is the first statement in the batch, ahead of all link changes.
                lstParams.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, IssueDataSet));
                lstParams.Add(issueID.ToString());
                Sqllst.Add(CSQLManager.GetSQL(CEnumerator.Modules.DEFECT, 1005, lstParams));

                //issue resolve user savings
                if (oIssueList.issueResolveUsers != null && oIssueList.issueResolveUsers.Count > 0)
                {
                    // Each link collection is split by OPERATION_ID into two groups. One group
                    // becomes a numbered DEFECT query with the issue ID and item ID as parameters;
                    // the other becomes a statement generated for the link table from a parameter
                    // set. For resolve users, OPERATION_ID 4 uses query 2035.
                    lstResolveUsers = new List<DataContract.DefectManagement.IssueResolveUser>();
                    // The list created on the line above is replaced at once by the filtered
                    // result. The same pattern repeats for every group below.
                    lstResolveUsers = oIssueList.issueResolveUsers.Where(x => x.OPERATION_ID == 4).ToList();
                    for (i = 0; i < lstResolveUsers.Count; i++)
                    {
                        lstParams = new List<string>();
                        lstParams.Add(issueID.ToString());
                        lstParams.Add(lstResolveUsers[i].USER_ID.ToString());
                        Sqllst.Add(CSQLManager.GetSQL(CEnumerator.Modules.DEFECT, 2035, lstParams));
                    }
                    //general inspection user savings
                    lstInspUsers = new List<DataContract.DefectManagement.IssueResolveUser>();
                    // Entries with OPERATION_ID 3 are written to ISSUE_RESOLVE_USERS. Entries with
                    // any other OPERATION_ID are ignored by both loops.
                    lstInspUsers = oIssueList.issueResolveUsers.Where(x => x.OPERATION_ID == 3).ToList();
                    for (i = 0; i < lstInspUsers.Count; i++)
                    {
                        IssueDataSet = new DataSet();
                        CSQLManager.MakeParm(ref IssueDataSet, "ISSUE_ID", CEnumerator.DBManager.DataTypes.Integer, issueID.ToString(), CEnumerator.DBManager.DBOperators.IS);
                        CSQLManager.MakeParm(ref IssueDataSet, "USER_ID", CEnumerator.DBManager.DataTypes.Integer, lstInspUsers[i].USER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.IS);
                        // A new DataSet per user keeps each generated statement limited to its own
                        // ISSUE_ID and USER_ID pair.
                        Sqllst.Add(CSQLManager.GetSQL("ISSUE_RESOLVE_USERS", IssueDataSet));
                    }
                }

                //issue notification user savings
                if (oIssueList.issueNotificationUsers != null && oIssueList.issueNotificationUsers.Count > 0)
                {
                    // lstNotifyUsers (OPERATION_ID 6) and lstNotifyStatusUsers (OPERATION_ID 5)
                    // outlive this block: the mail step picks recipients for the user-change and
                    // assignee-change mails from them. Both stay null when no notification users
                    // were sent.
                    lstNotifyStatusUsers = new List<DataContract.DefectManagement.IssueNotificationUser>();
                    lstNotifyUsers = new List<DataContract.DefectManagement.IssueNotificationUser>();
                    lstNotifyUsers = oIssueList.issueNotificationUsers.Where(x => x.OPERATION_ID == 6).ToList();
                    for (i = 0; i < lstNotifyUsers.Count; i++)
                    {
                        lstParams = new List<string>();
                        lstParams.Add(issueID.ToString());
                        lstParams.Add(lstNotifyUsers[i].USER_ID.ToString());
                        // OPERATION_ID 6 entries become query 2036 with the issue ID and user ID.
                        Sqllst.Add(CSQLManager.GetSQL(CEnumerator.Modules.DEFECT, 2036, lstParams));
                    }
                    //status notification user savings
                    lstNotifyStatusUsers = oIssueList.issueNotificationUsers.Where(x => x.OPERATION_ID == 5).ToList();
                    // OPERATION_ID 5 entries are written to ISSUE_NOTIFICATION_USERS, one
                    // statement per user.
                    for (i = 0; i < lstNotifyStatusUsers.Count; i++)
                    {
                        IssueDataSet = new DataSet();
                        CSQLManager.MakeParm(ref IssueDataSet, "ISSUE_ID", CEnumerator.DBManager.DataTypes.Integer, issueID.ToString(), CEnumerator.DBManager.DBOperators.IS);
                        CSQLManager.MakeParm(ref IssueDataSet, "USER_ID", CEnumerator.DBManager.DataTypes.Integer, lstNotifyStatusUsers[i].USER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.IS);
                        Sqllst.Add(CSQLManager.GetSQL("ISSUE_NOTIFICATION_USERS", IssueDataSet));
                    }
                }


                //issue closure user savings
                if (oIssueList.issueClosureUsers != null && oIssueList.issueClosureUsers.Count > 0)
                {
                    lstClosureStatusUsers = new List<DataContract.DefectManagement.IssueClosureUser>();
                    lstClosureUsers = new List<DataContract.DefectManagement.IssueClosureUser>();
                    // OPERATION_ID 8 entries become query 2037. They are also kept as
                    // lstClosureUsers, which both triggers the user-change mail and supplies
                    // recipients for it.
                    lstClosureUsers = oIssueList.issueClosureUsers.Where(x => x.OPERATION_ID == 8).ToList();
                    for (i = 0; i < lstClosureUsers.Count; i++)
                    {
                        lstParams = new List<string>();
                        lstParams.Add(issueID.ToString());
                        lstParams.Add(lstClosureUsers[i].USER_ID.ToString());
                        Sqllst.Add(CSQLManager.GetSQL(CEnumerator.Modules.DEFECT, 2037, lstParams));
                    }
                    //status closure user savings
                    lstClosureStatusUsers = oIssueList.issueClosureUsers.Where(x => x.OPERATION_ID == 7).ToList();
                    // OPERATION_ID 7 entries are written to ISSUE_CLOSURE_USERS.
                    for (i = 0; i < lstClosureStatusUsers.Count; i++)
                    {
                        IssueDataSet = new DataSet();
                        CSQLManager.MakeParm(ref IssueDataSet, "ISSUE_ID", CEnumerator.DBManager.DataTypes.Integer, issueID.ToString(), CEnumerator.DBManager.DBOperators.IS);
                        CSQLManager.MakeParm(ref IssueDataSet, "USER_ID", CEnumerator.DBManager.DataTypes.Integer, lstClosureStatusUsers[i].USER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.IS);
                        Sqllst.Add(CSQLManager.GetSQL("ISSUE_CLOSURE_USERS", IssueDataSet));
                    }
                }

                // Images with OPERATION_ID 10 are removed from the issue; those with OPERATION_ID
                // 9 are added.
                if (oIssueList.issueImages != null && oIssueList.issueImages.Count > 0)
                {
                    lstStatusIssueImages = new List<DataContract.DefectManagement.IssueImage>();
                    lstStatusIssueImages = oIssueList.issueImages.Where(x => x.OPERATION_ID == 10).ToList();

                    if (lstStatusIssueImages.Count() > 0)
                    {

                        // One query covers all removed images: their FILE_IDs are joined with
                        // commas, so FILE_IDs 41 and 57 give "41,57" as the single parameter of
                        // query 120. When no image is removed, oData stays null and the loop below
                        // does not run.
                        oData = new DataSet();
                        lstParams = new List<string>();
                        lstParams.Add(string.Join(",", lstStatusIssueImages.Select(X => X.FILE_ID).ToList<int?>()));
                        oData = DBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.DEFECT, 120, lstParams), false);
                    }

                    for (i = 0; i < lstStatusIssueImages.Count; i++)
                    {
                        // For each removed image, a row in the query 120 result matching this
                        // issue and file leads to an IS_DELETED = 1 update through query 1018.
                        // Without such a row, or when the result is empty, the link is removed
                        // through query 2038.
                        if (oData != null && oData.Tables.Count > 0 && oData.Tables[0].Rows.Count > 0)
                        {
                            var dr_arr = oData.Tables[0].Select("ISSUE_ID = " + issueID + "AND  FILE_ID= " + lstStatusIssueImages[i].FILE_ID);
                            if (dr_arr != null && dr_arr.Length > 0)
                            {
                                IssueDataSet = new DataSet();
                                CSQLManager.MakeParm(ref IssueDataSet, "IS_DELETED", CEnumerator.DBManager.DataTypes.Integer, "1", CEnumerator.DBManager.DBOperators.IS);
                                lstParams = new List<string>();

                                lstParams.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, IssueDataSet));
                                lstParams.Add(issueID.ToString());
                                lstParams.Add(lstStatusIssueImages[i].FILE_ID.ToString());

                                Sqllst.Add(CSQLManager.GetSQL(CEnumerator.Modules.DEFECT, 1018, lstParams));
                            }
                            else
                            {
                                // This check runs before the batch executes, so it still sees the
                                // ISSUE_IMAGES link that query 2038 is about to remove. Only files
                                // linked in that way are queued for physical deletion.
                                if (IsFileLinkedToIssue(DBManager, "ISSUE_IMAGES", issueID, lstStatusIssueImages[i].FILE_ID.Value))
                                    lstDeleteIssueFiles.Add(lstStatusIssueImages[i].FILE_ID.Value);
                                lstParams = new List<string>();
                                lstParams.Add(issueID.ToString());
                                lstParams.Add(lstStatusIssueImages[i].FILE_ID.ToString());
                                Sqllst.Add(CSQLManager.GetSQL(CEnumerator.Modules.DEFECT, 2038, lstParams));
                            }
                        }
                        else
                        {
                            if (IsFileLinkedToIssue(DBManager, "ISSUE_IMAGES", issueID, lstStatusIssueImages[i].FILE_ID.Value))
                                lstDeleteIssueFiles.Add(lstStatusIssueImages[i].FILE_ID.Value);
                            lstParams = new List<string>();
                            lstParams.Add(issueID.ToString());
                            lstParams.Add(lstStatusIssueImages[i].FILE_ID.ToString());
                            Sqllst.Add(CSQLManager.GetSQL(CEnumerator.Modules.DEFECT, 2038, lstParams));
                        }
                    }

                    // New Images save
                    lstIssueImages = new List<DataContract.DefectManagement.IssueImage>();
                    lstIssueImages = oIssueList.issueImages.Where(x => x.OPERATION_ID == 9).ToList();

                    // A fresh CDocument is used for the uploads, replacing the one created at the
                    // start. The same instance later serves the attachments and the file deletion.
                    oDocument = new CDocument(ref moBaton);

                    for (i = 0; i < lstIssueImages.Count; i++)
                    {
                        // _iRow is reset for each image, so a file ID from the previous item
                        // cannot carry over.
                        _iRow = -1;
                        if (!string.IsNullOrEmpty(lstIssueImages[i].TEMP_FILE_URL))
                        {
                            // An image with a TEMP_FILE_URL is stored through ManageFile, together
                            // with its base64 content, and ManageFile writes the new file ID into
                            // _iRow. A failure returns GeneralError before ExecuteSQL, so none of
                            // the collected statements are applied.
                            if (oDocument.ManageFile(CEnumerator.Document.DocumentType.DefectManagement_IssueImage, lstIssueImages[i].ORIGINAL_FILE_NAME, lstIssueImages[i].TEMP_FILE_URL, "", 0, ref _iRow, "", -1, "", lstIssueImages[i].FILE_BASE64_STRING, decimal.Zero, decimal.Zero, 0f, null, -1, -1) != CEnumerator.ReturnCode.Success)
                                return returnCode;
                        }
                        else
                            int.TryParse(lstIssueImages[i].FILE_ID.ToString(), out _iRow);

                        // Without a temporary URL the existing FILE_ID is reused: FILE_ID 57 gives
                        // _iRow 57 and a link row. A null FILE_ID formats as an empty string,
                        // TryParse fails and sets _iRow to 0, so the image is skipped.
                        if (_iRow > 0)
                        {
                            IssueDataSet = new DataSet();
                            CSQLManager.MakeParm(ref IssueDataSet, "ISSUE_ID", CEnumerator.DBManager.DataTypes.Integer, issueID.ToString(), CEnumerator.DBManager.DBOperators.IS);
                            CSQLManager.MakeParm(ref IssueDataSet, "FILE_ID", CEnumerator.DBManager.DataTypes.Integer, _iRow.ToString(), CEnumerator.DBManager.DBOperators.IS);
                            // Every image added here is tagged with the BaseImage type.
                            CSQLManager.MakeParm(ref IssueDataSet, "IMAGE_TYPE", CEnumerator.DBManager.DataTypes.Integer, ((int)CEnumerator.DefectManagement.ImageType.BaseImage).ToString(), CEnumerator.DBManager.DBOperators.IS);

                            Sqllst.Add(CSQLManager.GetSQL("ISSUE_IMAGES", IssueDataSet));
                        }
                    }
                }

                //Issue Documents save
                if (oIssueList.issueDocuments != null && oIssueList.issueDocuments.Count > 0)
                {
                    lstStatusDocIssueDocuments = new List<DataContract.DefectManagement.IssueDocument>();
                    // Documents with OPERATION_ID 12 are unlinked through query 2039 by IDOC_ID.
                    // Unlike images and attachments, no file is queued for deletion.
                    lstStatusDocIssueDocuments = oIssueList.issueDocuments.Where(x => x.OPERATION_ID == 12).ToList();
                    for (i = 0; i < lstStatusDocIssueDocuments.Count; i++)
                    {
                        lstParams = new List<string>();
                        lstParams.Add(issueID.ToString());
                        lstParams.Add(lstStatusDocIssueDocuments[i].IDOC_ID.ToString());
                        Sqllst.Add(CSQLManager.GetSQL(CEnumerator.Modules.DEFECT, 2039, lstParams));
                    }

                    lstIssueDocuments = new List<DataContract.DefectManagement.IssueDocument>();
                    // Documents with OPERATION_ID 11 are written to ISSUE_DOCS with their IDOC_ID.
                    lstIssueDocuments = oIssueList.issueDocuments.Where(x => x.OPERATION_ID == 11).ToList();
                    for (i = 0; i < lstIssueDocuments.Count; i++)
                    {
                        IssueDataSet = new DataSet();
                        CSQLManager.MakeParm(ref IssueDataSet, "ISSUE_ID", CEnumerator.DBManager.DataTypes.Integer, issueID.ToString(), CEnumerator.DBManager.DBOperators.IS);
                        CSQLManager.MakeParm(ref IssueDataSet, "IDOC_ID", CEnumerator.DBManager.DataTypes.Integer, lstIssueDocuments[i].IDOC_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.IS);

                        Sqllst.Add(CSQLManager.GetSQL("ISSUE_DOCS", IssueDataSet));
                    }
                }

                //Issue Attachment Save
                if (oIssueList.issueFiles != null && oIssueList.issueFiles.Count > 0)
                {
                    lstIssueAttachmentsStatus = new List<DataContract.DefectManagement.IssueFile>();
                    // Attachments with OPERATION_ID 14 are unlinked through query 2040. The file
                    // is queued for deletion only when it is still recorded in ISSUE_FILES for
                    // this issue.
                    lstIssueAttachmentsStatus = oIssueList.issueFiles.Where(x => x.OPERATION_ID == 14).ToList();
                    for (i = 0; i < lstIssueAttachmentsStatus.Count; i++)
                    {
                        lstParams = new List<string>();
                        lstParams.Add(issueID.ToString());
                        lstParams.Add(lstIssueAttachmentsStatus[i].FILE_ID.ToString());

                        // Like the image check, this runs before the batch, while the link still
                        // exists.
                        if (IsFileLinkedToIssue(DBManager, "ISSUE_FILES", issueID, lstIssueAttachmentsStatus[i].FILE_ID.Value))
                            lstDeleteIssueFiles.Add(lstIssueAttachmentsStatus[i].FILE_ID.Value);
                        Sqllst.Add(CSQLManager.GetSQL(CEnumerator.Modules.DEFECT, 2040, lstParams));
                    }

                    lstIssueAttachments = new List<DataContract.DefectManagement.IssueFile>();
                    // Attachments with OPERATION_ID 13 are added. Each is uploaded or reused under
                    // the same _iRow rules as images.
                    lstIssueAttachments = oIssueList.issueFiles.Where(x => x.OPERATION_ID == 13).ToList();
                    for (i = 0; i < lstIssueAttachments.Count; i++)
                    {
                        _iRow = -1;
                        if (!string.IsNullOrEmpty(lstIssueAttachments[i].TEMP_FILE_URL))
                        {
                            // Attachments go through ManageFile like images, with the same
                            // DefectManagement_IssueImage document type but no base64 content. A
                            // failure again returns before any statement is executed.
                            if (oDocument.ManageFile(CEnumerator.Document.DocumentType.DefectManagement_IssueImage, lstIssueAttachments[i].ORIGINAL_FILE_NAME, lstIssueAttachments[i].TEMP_FILE_URL, "", 0, ref _iRow, "", -1, "", "", decimal.Zero, decimal.Zero, 0f, null, -1, -1) != CEnumerator.ReturnCode.Success)
                                return returnCode;
                        }
                        else
                            int.TryParse(lstIssueAttachments[i].FILE_ID.ToString(), out _iRow);

                        // Only a positive file ID produces an ISSUE_FILES row; attachments get no
                        // image type column.
                        if (_iRow > 0)
                        {
                            IssueDataSet = new DataSet();
                            CSQLManager.MakeParm(ref IssueDataSet, "ISSUE_ID", CEnumerator.DBManager.DataTypes.Integer, issueID.ToString(), CEnumerator.DBManager.DBOperators.IS);
                            CSQLManager.MakeParm(ref IssueDataSet, "FILE_ID", CEnumerator.DBManager.DataTypes.Integer, _iRow.ToString(), CEnumerator.DBManager.DBOperators.IS);

                            Sqllst.Add(CSQLManager.GetSQL("ISSUE_FILES", IssueDataSet));
                        }
                    }
                }

                //issue task save
                if (oIssueList.issueTasks != null && oIssueList.issueTasks.Count > 0)
                {
                    lstStatusTaskIssueTask = new List<DataContract.DefectManagement.IssueTask>();
                    // Tasks with OPERATION_ID 16 are unlinked through query 2066; those with
                    // OPERATION_ID 15 are added to ISSUE_TASKS with their TASK_ID.
                    lstStatusTaskIssueTask = oIssueList.issueTasks.Where(x => x.OPERATION_ID == 16).ToList();
                    for (i = 0; i < lstStatusTaskIssueTask.Count; i++)
                    {
                        lstParams = new List<string>();
                        lstParams.Add(issueID.ToString());
                        lstParams.Add(lstStatusTaskIssueTask[i].TASK_ID.ToString());
                        Sqllst.Add(CSQLManager.GetSQL(CEnumerator.Modules.DEFECT, 2066, lstParams));
                    }

                    lstTaskIssueTask = new List<DataContract.DefectManagement.IssueTask>();
                    lstTaskIssueTask = oIssueList.issueTasks.Where(x => x.OPERATION_ID == 15).ToList();
                    for (i = 0; i < lstTaskIssueTask.Count; i++)
                    {
                        IssueDataSet = new DataSet();
                        CSQLManager.MakeParm(ref IssueDataSet, "ISSUE_ID", CEnumerator.DBManager.DataTypes.Integer, issueID.ToString(), CEnumerator.DBManager.DBOperators.IS);
                        CSQLManager.MakeParm(ref IssueDataSet, "TASK_ID", CEnumerator.DBManager.DataTypes.Integer, lstTaskIssueTask[i].TASK_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.IS);

                        Sqllst.Add(CSQLManager.GetSQL("ISSUE_TASKS", IssueDataSet));
                    }
                }

                // update all tables 
                if (Sqllst.Count > 0)
                {
                    // Sqllst always holds at least the header update, so this call always runs. It
                    // executes the statements in the order they were added: header first, then
                    // users, images, documents, attachments and tasks. GeneralError returns before
                    // custom properties, logging, file deletion and mail.
                    if (DBManager.ExecuteSQL(Sqllst) == CEnumerator.ReturnCode.GeneralError)
                        return returnCode;
                }

                //custom properties
                if (oIssueList.customProperty != null && oIssueList.customProperty.Count > 0)
                {
                    // Custom properties are saved on their own after the batch, keyed by issue ID,
                    // the Issue object type and revision 0. A failure returns GeneralError even
                    // though the batch has already been applied.
                    oCustomProperty = new CustomProperty
                    {
                        PROCESS_ID = oIssueList.PROCESS_ID,
                        CustomPropertyHeader = new CustomPropertyHeader
                        {
                            OBJECT_ID = oIssueList.issueHeader.ISSUE_ID.Value,
                            OBJECT_TYPE = (int)CEnumerator.ObjectType.Issue,
                            INT_REV_NO = 0
                        },
                        CustomPropertyDetails = oIssueList.customProperty
                    };

                    if (pCP.SaveCustomProperties(oCustomProperty) != CEnumerator.ReturnCode.Success)
                        return returnCode;
                }

                if (String.IsNullOrEmpty(oIssueList.issueHeader.ISSUE_REF_NO))
                {
                    IssueDataSet = new DataSet();
                    CSQLManager.MakeParm(ref IssueDataSet, "ISSUE_ID", CEnumerator.DBManager.DataTypes.Integer, oIssueList.issueHeader.ISSUE_ID.ToString(), CEnumerator.DBManager.DBOperators.IS);
                    // When the input left ISSUE_REF_NO empty, the header update did not touch that
                    // column, so the stored reference number is read back for the log text.
                    DBManager.GetFieldValue("ISSUE_HDR", "ISSUE_REF_NO", ref sIssueRefNumber, IssueDataSet);
                }
                else
                {
                    sIssueRefNumber = oIssueList.issueHeader.ISSUE_REF_NO;
                }

                // Writes a Modified log entry that names the issue by its reference number.
                LogOperation(CEnumerator.DefectManagement.Operations.Modified, "Issue '" + sIssueRefNumber + "' has been updated.", oIssueList.issueHeader.ISSUE_ID.Value, (int)CEnumerator.ObjectType.Issue);
                // From here on returnCode is Success. A failing DeleteFile below returns Success,
                // and an exception in the remaining steps is recorded as a message without
                // changing the result.
                returnCode = CEnumerator.ReturnCode.Success;

                #region Remove Deleted Images

                if (lstDeleteIssueFiles != null && lstDeleteIssueFiles.Count > 0)
                {
                    // Distinct drops repeated IDs, so [57, 57, 63] becomes [57, 63]. Each
                    // remaining ID gets its own INPUT_MAIN row in the schema from
                    // GetSchemaDeleteFile.
                    lstDeleteIssueFiles = lstDeleteIssueFiles.Distinct().ToList();
                    deleteIssueDataSet = oDocument.GetSchemaDeleteFile();
                    for (i = 0; i < lstDeleteIssueFiles.Count; i++)
                    {
                        dr = null;
                        dr = deleteIssueDataSet.Tables["INPUT_MAIN"].NewRow();
                        // PROCESS_ID numbers the rows from 1, so the example above gives rows 1
                        // and 2.
                        dr["PROCESS_ID"] = i + 1;
                        dr["FILE_ID"] = lstDeleteIssueFiles[i];
                        deleteIssueDataSet.Tables["INPUT_MAIN"].Rows.Add(dr);
                        deleteIssueDataSet.AcceptChanges();
                    }
                    // All queued files are deleted in one call, after the database links are
                    // already gone.
                    if (oDocument.DeleteFile(deleteIssueDataSet) != CEnumerator.ReturnCode.Success)
                        return returnCode;
                }

                #endregion

                #region Framing Mail Structure

                lstParams = new List<string>();
                lstParams.Add(issueID.ToString());

                CheIssueStatusData = new DataSet();
                // Query 20 is narrowed with FilterFields to ISSUE_STATUS and NOTIFICATION_STATUS,
                // read after the update. When no row comes back, no mail is sent.
                CheIssueStatusData = DBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.DEFECT, 20, lstParams), "ISSUE_STATUS,NOTIFICATION_STATUS"), false);

                if (CheIssueStatusData != null && CheIssueStatusData.Tables.Count > 0 && CheIssueStatusData.Tables[0].Rows.Count > 0)
                {
                    Int32.TryParse(CheIssueStatusData.Tables[0].Rows[0]["ISSUE_STATUS"].ToString(), out iStatusCheck);
                    // Mail is framed when the status is anything other than OPEN, or when it is
                    // OPEN and NOTIFICATION_STATUS reads exactly "1".
                    if (iStatusCheck != (int)CEnumerator.DefectManagement.Statuses.OPEN || (iStatusCheck == (int)CEnumerator.DefectManagement.Statuses.OPEN && CheIssueStatusData.Tables[0].Rows[0]["NOTIFICATION_STATUS"].ToString() == "1"))
                    {
                        mailRequest = new MailRequest();
                        mailRequest.mailList = new List<MailList>();

                        //approver 
                        if (oIssueList.issueHeader.APPROVER != null && oIssueList.issueHeader.APPROVER != iApproverOld)
                        {
                            // The approval mail goes to the new approver only when APPROVER was
                            // sent and differs from the stored value. For example, stored 12 and
                            // sent 15 sends mail to 15, while sent 12 sends nothing.
                            mailInput = new MailList();
                            mailInput.PROCESS_ID = iProcessId;
                            mailInput.mailHeader = new MailHeader()
                            {
                                OBJECT_ID = new List<int>() { issueID },
                                OPERATION_ID = (int)CEnumerator.Mail.Operations.DefectManagement_Issues,
                                SUB_OPERATION_ID = (int)CEnumerator.Mail.SubOperations.DefectManagement_Issue_Approval,
                                EXT_MAIL_TYPE = (int)CEnumerator.Mail.ExternalOperationType.NONE,
                                CONTENT_TYPE = (int)CEnumerator.Mail.ContentType.NONE
                            };
                            mailInput.mailInternalUsers = new List<MailInternalUser>();
                            // MAIL_MODE 0 is used for every internal recipient in this method.
                            mailInput.mailInternalUsers.Add(new MailInternalUser { USER_ID = oIssueList.issueHeader.APPROVER.Value, MAIL_MODE = 0 });
                            mailRequest.mailList.Add(mailInput);
                            iProcessId++;
                            blnMailAdded = true;
                        }
                        //approver user change 
                        if ((lstNotifyUsers != null && lstNotifyUsers.Count > 0) || (lstClosureUsers != null && lstClosureUsers.Count > 0) || (oIssueList.issueHeader.APPROVER != null && oIssueList.issueHeader.APPROVER != iApproverOld))
                        {
                            // The user-change alert is added when notification users with
                            // OPERATION_ID 6 or closure users with OPERATION_ID 8 were sent, or
                            // when the approver changed. Its recipients come from those lists and
                            // the previous approver.
                            mailInput = new MailList();
                            mailInput.PROCESS_ID = iProcessId;
                            mailInput.mailHeader = new MailHeader()
                            {
                                OBJECT_ID = new List<int>() { issueID },
                                OPERATION_ID = (int)CEnumerator.Mail.Operations.DefectManagement_Issues,
                                SUB_OPERATION_ID = (int)CEnumerator.Mail.SubOperations.DefectManagement_Issue_User_Change_Alert,
                                EXT_MAIL_TYPE = (int)CEnumerator.Mail.ExternalOperationType.NONE,
                                CONTENT_TYPE = (int)CEnumerator.Mail.ContentType.NONE
                            };
                            mailInput.mailInternalUsers = new List<MailInternalUser>();
                            if (lstNotifyUsers != null && lstNotifyUsers.Count > 0)
                            {
                                // USER_ID is read with the null-forgiving .Value, so a null ID in
                                // these lists would throw and be caught as a message.
                                mailInput.mailInternalUsers.AddRange(lstNotifyUsers.Select(x => new MailInternalUser { USER_ID = x.USER_ID!.Value, MAIL_MODE = 0 }));
                                blnMailAdded = true;
                            }
                            if (lstClosureUsers != null && lstClosureUsers.Count > 0)
                            {
                                mailInput.mailInternalUsers.AddRange(lstClosureUsers.Select(x => new MailInternalUser { USER_ID = x.USER_ID!.Value, MAIL_MODE = 0 }));
                                blnMailAdded = true;
                            }
                            if (iApproverOld > 0)
                            {
                                // The previous approver is added whenever it is positive, even
                                // when only notification or closure users changed.
                                mailInput.mailInternalUsers.Add(new MailInternalUser { USER_ID = iApproverOld, MAIL_MODE = 0 });
                                blnMailAdded = true;
                            }
                            mailRequest.mailList.Add(mailInput);
                            iProcessId++;
                            blnMailAdded = true;
                        }

                        // assignee user change
                        if (lstNotifyStatusUsers != null && lstNotifyStatusUsers.Count > 0)
                        {
                            // The assignee-change mail goes to the users with OPERATION_ID 5 that
                            // were written to ISSUE_NOTIFICATION_USERS above.
                            mailInput = new MailList();
                            mailInput.PROCESS_ID = iProcessId;
                            mailInput.mailHeader = new MailHeader()
                            {
                                OBJECT_ID = new List<int>() { issueID },
                                OPERATION_ID = (int)CEnumerator.Mail.Operations.DefectManagement_Issues,
                                SUB_OPERATION_ID = (int)CEnumerator.Mail.SubOperations.DefectManagement_Issue_Assignee_User_Change,
                                EXT_MAIL_TYPE = (int)CEnumerator.Mail.ExternalOperationType.NONE,
                                CONTENT_TYPE = (int)CEnumerator.Mail.ContentType.NONE
                            };
                            mailInput.mailInternalUsers = new List<MailInternalUser>();
                            if (lstNotifyStatusUsers != null && lstNotifyStatusUsers.Count > 0)
                            {
                                mailInput.mailInternalUsers.AddRange(lstNotifyStatusUsers.Select(x => new MailInternalUser { USER_ID = x.USER_ID!.Value, MAIL_MODE = 0 }));
                            }
                            // Worked PROCESS_ID example: a changed approver plus users with
                            // OPERATION_ID 5 gives approval 1, user-change 2 and assignee-change
                            // 3.
                            mailRequest.mailList.Add(mailInput);
                            iProcessId++;
                            blnMailAdded = true;
                        }

                        // No mail structure is framed unless at least one entry was added to
                        // mailRequest.
                        if (blnMailAdded)
                        {
                            oDsMailDetails = new DataSet();
                            // Mails are dispatched only when FrameMailStructure succeeds and
                            // returns at least one row in its first table.
                            if (oMail.FrameMailStructure(mailRequest, ref oDsMailDetails) == CEnumerator.ReturnCode.Success && oDsMailDetails != null && oDsMailDetails.Tables.Count > 0 && oDsMailDetails.Tables[0].Rows.Count > 0)
                            {
                                CUtility oUtility = new(ref moBaton);
                                // The background sender works with a baton copied from moBaton
                                // through CopyBaton, and with its own CMail instance.
                                CBaton mailBaton = oUtility.CopyBaton(moBaton);

                                // Trigger the mail
                                oMailThread = new CMail(ref mailBaton);
                                // StartNew is not awaited, so the method returns without waiting
                                // for the mails. A failure inside MailOperationsBulk neither
                                // reaches this catch nor changes returnCode.
                                Task.Factory.StartNew(() => oMailThread.MailOperationsBulk(default(CEnumerator.Mail.Operations), ref oDsMailDetails, true, true));
                            }
                        }
                    }
                }

                #endregion

            }

            catch (Exception ex)
            {
                #region Error Handling

                // The exception text is passed as the parameter of DEFECT message 1. returnCode
                // keeps its value: GeneralError unless the success point was already passed.
                lstParams = new List<string>() { ex.Message };
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECT, 1, lstParams, 1));

                #endregion
            }
            finally
            {
                #region Trigger Diagnostics
                // Runs on every path, including early returns from inside the try, and then clears
                // the local references.
                diagonostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ClassEnd);
                diagonostic = null;
                DBManager = null;
                oTools = null;
                lstParams = null;
                Sqllst = null;
                loUserInfo = null;
                lstResolveUsers = null;
                lstInspUsers = null;
                lstNotifyUsers = null;
                lstNotifyStatusUsers = null;
                lstClosureUsers = null;
                lstClosureStatusUsers = null;
                lstIssueImages = null;
                lstStatusIssueImages = null;
                lstStatusDocIssueDocuments = null;
                lstIssueDocuments = null;
                lstIssueAttachments = null;
                lstIssueAttachmentsStatus = null;
                lstDeleteIssueFiles = null;
                deleteIssueDataSet = null;
                dr = null;
                IssueDataSet = null;
                oDocument = null;
                oData = null;
                mailInput = null;
                mailRequest = null;
                CheIssueStatusData = null;
                #endregion
            }

            // Reached after normal completion or a caught exception; early returns inside the try
            // leave before this line.
            return returnCode;
        }

        /// <summary>
        /// Checks whether the given file is linked to the given issue in the given table
        /// </summary>
        private bool IsFileLinkedToIssue(CDBManager DBManager, string sTable, int issueID, int fileID)
        {
            // Looks up FILE_ID in the given table for the issue and file pair. Because
            // iLinkedFileId starts at -1, the result is false unless the lookup writes a positive
            // value.
            DataSet oParams = new DataSet();
            int iLinkedFileId = -1;
            CSQLManager.MakeParm(ref oParams, "ISSUE_ID", CEnumerator.DBManager.DataTypes.Integer, issueID.ToString(), CEnumerator.DBManager.DBOperators.IS);
            CSQLManager.MakeParm(ref oParams, "FILE_ID", CEnumerator.DBManager.DataTypes.Integer, fileID.ToString(), CEnumerator.DBManager.DBOperators.IS);
            DBManager.GetFieldValue(sTable, "FILE_ID", ref iLinkedFileId, oParams);
            // True only for a positive value equal to fileID. For example, a lookup of file 57
            // that yields 57 gives true, while -1 or 0 gives false.
            return iLinkedFileId > 0 && iLinkedFileId == fileID;
        }
        #endregion
    }
}
