/*
 * Creates one defect issue from an IssueList: it validates the input, picks a starting status,
 * reserves a new issue id and builds one batch of insert statements for the header and each child
 * collection (resolve, notification and closure users, images, document links, files and tasks),
 * then runs the batch with a single ExecuteSQL call. Uploads that have a temporary URL are stored
 * through CDocument.ManageFile before the batch runs, so their file ids can go into the
 * statements. Only after the insert succeeds does it record status transitions through
 * ProcessIssue, save custom properties and write a log entry. The shared moBaton supplies the
 * current user id and collects every user-facing message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.UI;
using Wrench_DataContract.CustomProperties;
using Wrench_DataContract.DefectManagement;
using Wrench_DataContract.Mail;
using Wrench_DataContract.Utilities;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.DBManager;
using static Wrench_Shared.CEnumerator.Document;
using static Wrench_Shared.CEnumerator.Mail;
using IssueList = Wrench_DataContract.DefectManagement.IssueList;
using CustomProperty = Wrench_DataContract.CustomProperties.CustomProperty;

namespace PelvaNix
{
    /// <summary>
    /// Business logic helper for Defect Management related workflows.
    /// </summary>
    public partial class CDefectManagement
    {
        #region Standard Definition
        #endregion

        #region DefectManagement
        
        /// <summary>
        /// Method to Create Issue
        /// </summary>
        /// <param name="oIssueList">IssueList</param>
        /// <returns>ReturnCode</returns>
        public CEnumerator.ReturnCode CreateIssue(IssueList oIssueList)
        {
            // Starts as Failed, so the early returns that hand back this variable and the catch
            // path report failure unless the success assignment near the end is reached first.
            CEnumerator.ReturnCode enumRtnCde = CEnumerator.ReturnCode.Failed;
            // Set to either Open or Draft below; it is written to the header row and reused to
            // pick the result code at the end.
            int intCurrentStatus = 0;
            // Stays -1 until GetNextId runs; the reserved value then becomes ISSUE_ID in the
            // header and in every child row.
            int nextId = -1;
            // Receives the file id of the current attachment, either filled by ManageFile through
            // ref or parsed from FILE_ID; it is reset to -1 for each item.
            int intFileId = -1;
            CustomProperty oCustProps = null;
            // Gathers the file ids of stored images so they can be attached to the first
            // process-log entry after the insert.
            List<IssueProcessImage> lstIssueDocuments = new List<IssueProcessImage>();

            // Paired with the FunctionOut call in finally, which runs on every exit, including the
            // early returns inside try.
            CDiagnostics oDiagnostics = new CDiagnostics(ref this.moBaton);

            CDBManager oDbManager = null;
            List<string> lstInsertStatement = null;
            List<string> lstMessageTags = null;
            CTools oTools = null;
            DataSet dataSet = null;
            CMail oMail = null;
            CDocument oDocument = null;
            // Reassigned to a new DataSet for each child row, so each child insert is built only
            // from that row's parameters.
            DataSet insertDataSet = new DataSet();

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionIn);
                oDbManager = new CDBManager(ref this.moBaton);
                oTools = new CTools(ref this.moBaton);
                oMail = new CMail(ref this.moBaton);

                // A null list adds message 2 and returns Failed before any id is reserved or
                // anything is written.
                if (oIssueList == null)
                {                    
                    this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.DEFECTMANAGEMENT, 2, null));
                    return enumRtnCde;
                }

                // Validate CreateIssue
                if (ValidateCreateIssue(oIssueList) == CEnumerator.ReturnCode.Failed)
                {
                    return enumRtnCde;
                }

                // The issue starts as Open only when the creator is the approver, a target date is
                // set, and there is at least one resolve user and at least one closure user;
                // otherwise it starts as Draft. For example, if the approver is the current user
                // but there are no closure users, the issue is Draft. A null APPROVER never equals
                // the user id.
                if (oIssueList.issueHeader.APPROVER == moBaton.iUserId && oIssueList.issueHeader.TARGET_DATE != null && oIssueList.issueResolveUsers!=null && oIssueList.issueResolveUsers.Count>0 && oIssueList.issueClosureUsers != null && oIssueList.issueClosureUsers.Count > 0)
                {
                    intCurrentStatus = (int)CEnumerator.DefectManagement.IssueStatus.Open;
                }
                else
                {
                    intCurrentStatus = (int)CEnumerator.DefectManagement.IssueStatus.Draft;
                }

                // Every statement is collected here and nothing runs until ExecuteSQL, so a
                // failure while building leaves no issue rows.
                lstInsertStatement = new List<string>();
                // The id must be reserved before any statement is built, because every row of the
                // batch carries it.
                nextId = GetNextId(CEnumerator.DefectManagement.Identifiers.IssueIdentifier, 1);

                dataSet = new DataSet();
                // ORDER_ID, ISSUE_REF_NO, ISSUE_DESCRIPTION and ORIGIN_ID are read without a null
                // check; if one is missing, the exception lands in the catch block, which reports
                // message 1.
                CSQLManager.MakeParm(ref dataSet, "ISSUE_ID", CEnumerator.DBManager.DataTypes.Int32, nextId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref dataSet, "ORDER_ID", CEnumerator.DBManager.DataTypes.Int32, oIssueList.issueHeader.ORDER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref dataSet, "ISSUE_REF_NO", CEnumerator.DBManager.DataTypes.String, oIssueList.issueHeader.ISSUE_REF_NO.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref dataSet, "ISSUE_DESCRIPTION", CEnumerator.DBManager.DataTypes.String, oIssueList.issueHeader.ISSUE_DESCRIPTION.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref dataSet, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.Int32, oIssueList.issueHeader.ORIGIN_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                // Optional header fields become parameters only when they have a value, so absent
                // fields are simply left out of the header insert.
                if (oIssueList.issueHeader.DEFECT_CATEGORY_ID != null && oIssueList.issueHeader.DEFECT_CATEGORY_ID.HasValue)
                    CSQLManager.MakeParm(ref dataSet, "DEFECT_CATEGORY_ID", CEnumerator.DBManager.DataTypes.Int32, oIssueList.issueHeader.DEFECT_CATEGORY_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                if (oIssueList.issueHeader.ORD_AREA_ID != null && oIssueList.issueHeader.ORD_AREA_ID.HasValue)
                    CSQLManager.MakeParm(ref dataSet, "ORD_AREA_ID", CEnumerator.DBManager.DataTypes.Int32, oIssueList.issueHeader.ORD_AREA_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                if (!string.IsNullOrEmpty(oIssueList.issueHeader.ISSUE_LOCATION))
                    CSQLManager.MakeParm(ref dataSet, "ISSUE_LOCATION", CEnumerator.DBManager.DataTypes.String, oIssueList.issueHeader.ISSUE_LOCATION.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                if (oIssueList.issueHeader.ISSUE_PRIORITY != null && oIssueList.issueHeader.ISSUE_PRIORITY.HasValue)
                    CSQLManager.MakeParm(ref dataSet, "ISSUE_PRIORITY", CEnumerator.DBManager.DataTypes.Int32, oIssueList.issueHeader.ISSUE_PRIORITY.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                if (oIssueList.issueHeader.TARGET_DATE != null && oIssueList.issueHeader.TARGET_DATE.HasValue)
                    CSQLManager.MakeParm(ref dataSet, "TARGET_DATE", CEnumerator.DBManager.DataTypes.Date, oIssueList.issueHeader.TARGET_DATE.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                if (!string.IsNullOrEmpty(oIssueList.issueHeader.ISSUE_REMARKS))
                    CSQLManager.MakeParm(ref dataSet, "ISSUE_REMARKS", CEnumerator.DBManager.DataTypes.String, oIssueList.issueHeader.ISSUE_REMARKS.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                if (oIssueList.issueHeader.SEVERITY != null && oIssueList.issueHeader.SEVERITY.HasValue)
                    CSQLManager.MakeParm(ref dataSet, "SEVERITY", CEnumerator.DBManager.DataTypes.Int32, oIssueList.issueHeader.SEVERITY.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                if (oIssueList.issueHeader.APPROVER != null && oIssueList.issueHeader.APPROVER.HasValue)
                    CSQLManager.MakeParm(ref dataSet, "APPROVER", CEnumerator.DBManager.DataTypes.Int32, oIssueList.issueHeader.APPROVER.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                if (oIssueList.issueHeader.SPECIALISATION_ID != null && oIssueList.issueHeader.SPECIALISATION_ID.HasValue)
                    CSQLManager.MakeParm(ref dataSet, "SPECIALISATION_ID", CEnumerator.DBManager.DataTypes.Int32, oIssueList.issueHeader.SPECIALISATION_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                if (oIssueList.issueHeader.VENDOR_ID != null && oIssueList.issueHeader.VENDOR_ID.HasValue)
                    CSQLManager.MakeParm(ref dataSet, "VENDOR_ID", CEnumerator.DBManager.DataTypes.Int32, oIssueList.issueHeader.VENDOR_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                if (oIssueList.issueHeader.BOQ_ITEM_ID != null && oIssueList.issueHeader.BOQ_ITEM_ID.HasValue)
                    CSQLManager.MakeParm(ref dataSet, "BOQ_ITEM_ID", CEnumerator.DBManager.DataTypes.Int32, oIssueList.issueHeader.BOQ_ITEM_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                // The status comes from the Open or Draft decision above; CREATED_BY and
                // LAST_EDITED_BY are always the session user, whatever the header holds.
                CSQLManager.MakeParm(ref dataSet, "ISSUE_STATUS", CEnumerator.DBManager.DataTypes.Int32, intCurrentStatus.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref dataSet, "CREATED_BY", CEnumerator.DBManager.DataTypes.Int32, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                // CREATED_ON keeps the value the caller supplied; if there is none, it falls back
                // to the current time at millisecond accuracy. LAST_EDITED_ON below is always the
                // current time.
                if(oIssueList.issueHeader.CREATED_ON != null && oIssueList.issueHeader.CREATED_ON.HasValue)
                    CSQLManager.MakeParm(ref dataSet, "CREATED_ON", CEnumerator.DBManager.DataTypes.Date, oIssueList.issueHeader.CREATED_ON.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                else
                    CSQLManager.MakeParm(ref dataSet, "CREATED_ON", CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(TimeAccuracy.Millisecond), CEnumerator.DBManager.DBOperators.EqualTo);

                CSQLManager.MakeParm(ref dataSet, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.Int32, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref dataSet, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(TimeAccuracy.Millisecond), CEnumerator.DBManager.DBOperators.EqualTo);

                if (!string.IsNullOrEmpty(oIssueList.issueHeader.PENALTY))
                    CSQLManager.MakeParm(ref dataSet, "PENALTY", CEnumerator.DBManager.DataTypes.String, oIssueList.issueHeader.PENALTY.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                if(!string.IsNullOrEmpty(oIssueList.issueHeader.ROOT_CAUSE))
                    CSQLManager.MakeParm(ref dataSet, "ROOT_CAUSE", CEnumerator.DBManager.DataTypes.String, oIssueList.issueHeader.ROOT_CAUSE.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                // The two compliance fields are checked only against null; the duration is passed
                // as Float and its type as Int32.
                if (oIssueList.issueHeader.COMPLIANCE_DURATION != null)
                    CSQLManager.MakeParm(ref dataSet, "COMPLIANCE_DURATION", CEnumerator.DBManager.DataTypes.Float, oIssueList.issueHeader.COMPLIANCE_DURATION.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                if(oIssueList.issueHeader.COMPLIANCE_DURATION_TYPE != null)
                    CSQLManager.MakeParm(ref dataSet, "COMPLIANCE_DURATION_TYPE", CEnumerator.DBManager.DataTypes.Int32, oIssueList.issueHeader.COMPLIANCE_DURATION_TYPE.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                if (oIssueList.issueHeader.PARENT_TASK_ID!=null && oIssueList.issueHeader.PARENT_TASK_ID.HasValue)
                    CSQLManager.MakeParm(ref dataSet, "PARENT_TASK_ID", CEnumerator.DBManager.DataTypes.Int32, oIssueList.issueHeader.PARENT_TASK_ID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                // The header statement is added first, ahead of all child rows, and it also
                // guarantees the list is never empty when it reaches ExecuteSQL.
                lstInsertStatement.Add(CSQLManager.GetSQL("ISSUE_HDR", dataSet));

                // Adds one ISSUE_RESOLVE_USERS row per entry, each keyed by the new issue id;
                // USER_ID is read with Value, so every entry needs one.
                if (oIssueList.issueResolveUsers!=null && oIssueList.issueResolveUsers.Count>0)
                {
                    for(int i=0;i< oIssueList.issueResolveUsers.Count; i++)
                    {
                        insertDataSet = new DataSet();
                        CSQLManager.MakeParm(ref insertDataSet, "ISSUE_ID", CEnumerator.DBManager.DataTypes.Int32, nextId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref insertDataSet, "USER_ID", CEnumerator.DBManager.DataTypes.Int32, oIssueList.issueResolveUsers[i].USER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                        lstInsertStatement.Add(CSQLManager.GetSQL("ISSUE_RESOLVE_USERS", insertDataSet));
                    }
                }

                // The notification user rows follow the same pattern into
                // ISSUE_NOTIFICATION_USERS; these users take no part in the Open or Draft
                // decision.
                if (oIssueList.issueNotificationUsers != null && oIssueList.issueNotificationUsers.Count > 0)
                {
                    for (int i = 0; i < oIssueList.issueNotificationUsers.Count; i++)
                    {
                        insertDataSet = new DataSet();
                        CSQLManager.MakeParm(ref insertDataSet, "ISSUE_ID", CEnumerator.DBManager.DataTypes.Int32, nextId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref insertDataSet, "USER_ID", CEnumerator.DBManager.DataTypes.Int32, oIssueList.issueNotificationUsers[i].USER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                        lstInsertStatement.Add(CSQLManager.GetSQL("ISSUE_NOTIFICATION_USERS", insertDataSet));
                    }
                }
                // The closure user rows go into ISSUE_CLOSURE_USERS; together with the resolve
                // users, they decide whether the issue can start as Open.
                if (oIssueList.issueClosureUsers != null && oIssueList.issueClosureUsers.Count > 0)
                {
                    for (int i = 0; i < oIssueList.issueClosureUsers.Count; i++)
                    {
                        insertDataSet = new DataSet();
                        CSQLManager.MakeParm(ref insertDataSet, "ISSUE_ID", CEnumerator.DBManager.DataTypes.Int32, nextId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref insertDataSet, "USER_ID", CEnumerator.DBManager.DataTypes.Int32, oIssueList.issueClosureUsers[i].USER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                        lstInsertStatement.Add(CSQLManager.GetSQL("ISSUE_CLOSURE_USERS", insertDataSet));
                    }
                }

                
                // For each image with a TEMP_FILE_URL, ManageFile stores the upload, passing the
                // base64 content, and returns the new file id through ref. An image without a URL
                // reuses its existing FILE_ID instead.
                if (oIssueList.issueImages != null && oIssueList.issueImages.Count > 0)
                {
                    oDocument = new CDocument(ref this.moBaton);
                    for (int i = 0; i < oIssueList.issueImages.Count; i++)
                    {
                        intFileId = -1;
                        if (!string.IsNullOrEmpty(oIssueList.issueImages[i].TEMP_FILE_URL))
                        {
                            if (oDocument.ManageFile(CEnumerator.Document.DocumentType.Issue, oIssueList.issueImages[i].ORIGINAL_FILE_NAME, oIssueList.issueImages[i].TEMP_FILE_URL, "", 0, ref intFileId, "", -1, "", oIssueList.issueImages[i].FILE_BASE64_STRING) != CEnumerator.ReturnCode.Succeeded)
                            {
                                // A storage failure returns straight away, before ExecuteSQL, so
                                // none of the collected statements run.
                                return CEnumerator.ReturnCode.Failed;
                            }
                        }
                        else
                        {
                            // TryParse sets intFileId to 0 when FILE_ID does not parse, so the
                            // check below skips that image.
                            int.TryParse(oIssueList.issueImages[i].FILE_ID.ToString(), out intFileId);
                        }
                        
                        // Only positive ids produce a row. For example, a FILE_ID of "0" or an
                        // unparsable value adds no ISSUE_IMAGES row and no process-log entry.
                        if (intFileId > 0)
                        {
                            insertDataSet = new DataSet();
                            CSQLManager.MakeParm(ref insertDataSet, "ISSUE_ID", CEnumerator.DBManager.DataTypes.Int32, nextId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                            CSQLManager.MakeParm(ref insertDataSet, "FILE_ID", CEnumerator.DBManager.DataTypes.Int32, intFileId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                            // Every image uploaded at creation is tagged BeforeCorrection.
                            CSQLManager.MakeParm(ref insertDataSet, "IMAGE_TYPE", CEnumerator.DBManager.DataTypes.Int32, ((int)CEnumerator.Document.IssueImageType.BeforeCorrection).ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                            lstInsertStatement.Add(CSQLManager.GetSQL("ISSUE_IMAGES", insertDataSet));
                            // Each stored image is also queued with the image-upload operation, so
                            // the first ProcessIssue call can record it.
                            lstIssueDocuments.Add(new IssueProcessImage { OPERATION_ID = (int)CEnumerator.DefectManagement.Operations.IssueImageUpload, FILE_ID = intFileId });
                        }
                    }
                }

                // Document links take IDOC_ID.Value directly and need no file storage.
                if (oIssueList.issueDocuments != null && oIssueList.issueDocuments.Count > 0)
                {
                    for (int i = 0; i < oIssueList.issueDocuments.Count; i++)
                    {
                        insertDataSet = new DataSet();
                        CSQLManager.MakeParm(ref insertDataSet, "ISSUE_ID", CEnumerator.DBManager.DataTypes.Int32, nextId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref insertDataSet, "IDOC_ID", CEnumerator.DBManager.DataTypes.Int32, oIssueList.issueDocuments[i].IDOC_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                        lstInsertStatement.Add(CSQLManager.GetSQL("ISSUE_DOCS", insertDataSet));
                    }
                }
                // Files follow the same store-or-reuse path as images, but without base64 content
                // or an image type, and they are not added to the process-log images.
                if (oIssueList.issueFiles != null && oIssueList.issueFiles.Count > 0)
                {
                    oDocument = new CDocument(ref this.moBaton);
                    for (int i = 0; i < oIssueList.issueFiles.Count; i++)
                    {
                        intFileId = -1;
                        if (!string.IsNullOrEmpty(oIssueList.issueFiles[i].TEMP_FILE_URL))
                        {
                            if (oDocument.ManageFile(CEnumerator.Document.DocumentType.Issue, oIssueList.issueFiles[i].ORIGINAL_FILE_NAME, oIssueList.issueFiles[i].TEMP_FILE_URL, "", 0, ref intFileId, "", -1, "", "") != CEnumerator.ReturnCode.Succeeded)
                            {
                                return CEnumerator.ReturnCode.Failed;
                            }
                        }
                        else
                        {
                            int.TryParse(oIssueList.issueFiles[i].FILE_ID.ToString(), out intFileId);
                        }

                        if (intFileId > 0)
                        {
                            insertDataSet = new DataSet();
                            CSQLManager.MakeParm(ref insertDataSet, "ISSUE_ID", CEnumerator.DBManager.DataTypes.Int32, nextId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                            CSQLManager.MakeParm(ref insertDataSet, "FILE_ID", CEnumerator.DBManager.DataTypes.Int32, intFileId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                            lstInsertStatement.Add(CSQLManager.GetSQL("ISSUE_FILES", insertDataSet));
                        }
                    }
                }
                // Task links are inserted from TASK_ID.Value, one ISSUE_TASKS row each.
                if (oIssueList.issueTasks != null && oIssueList.issueTasks.Count > 0)
                {
                    for (int i = 0; i < oIssueList.issueTasks.Count; i++)
                    {
                        insertDataSet = new DataSet();
                        CSQLManager.MakeParm(ref insertDataSet, "ISSUE_ID", CEnumerator.DBManager.DataTypes.Int32, nextId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref insertDataSet, "TASK_ID", CEnumerator.DBManager.DataTypes.Int32, oIssueList.issueTasks[i].TASK_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);


                        lstInsertStatement.Add(CSQLManager.GetSQL("ISSUE_TASKS", insertDataSet));
                    }
                }

                // The whole batch is run at once; on failure the method returns Failed and
                // ISSUE_ID is not written back to the caller's header.
                if (lstInsertStatement.Count > 0 && oDbManager.ExecuteSQL(lstInsertStatement) == CEnumerator.ReturnCode.Failed)
                {
                    return CEnumerator.ReturnCode.Failed;
                }

                // The new id is written back into the caller's object, so the log message below
                // and the caller can both read it.
                oIssueList.issueHeader.ISSUE_ID = nextId;

                // The same Open condition is evaluated again on the same inputs. On the Open path
                // two transitions are recorded in order: first Created, which carries any images,
                // and then Open.
                if (oIssueList.issueHeader.APPROVER == moBaton.iUserId && oIssueList.issueHeader.TARGET_DATE != null && oIssueList.issueResolveUsers != null && oIssueList.issueResolveUsers.Count > 0 && oIssueList.issueClosureUsers != null && oIssueList.issueClosureUsers.Count > 0)
                {
                    // created and open
                    IssueProcessLog oIssueProcessLog = new IssueProcessLog();
                    // Both transitions use the Approval process type, with SKIP_VALIDATION set to
                    // ApproverValidation.
                    oIssueProcessLog.PROCESS_ID = (int)ProcessRequest.ProcessTypes.Approval;
                    oIssueProcessLog.issueProcessHeader = new IssueProcessHeader();
                    oIssueProcessLog.issueProcessHeader.ISSUE_ID = nextId;
                    oIssueProcessLog.issueProcessHeader.ISSUE_STATUS = (int)CEnumerator.DefectManagement.IssueStatus.Created;
                    oIssueProcessLog.issueProcessHeader.SKIP_VALIDATION = (int)CEnumerator.DefectManagement.IssueProcessingValidations.ApproverValidation;
                    if (lstIssueDocuments != null && lstIssueDocuments.Count > 0)
                    {
                        oIssueProcessLog.issueProcessImages = new List<IssueProcessImage>();
                        oIssueProcessLog.issueProcessImages.AddRange(lstIssueDocuments);
                    }
                    ProcessIssue(oIssueProcessLog);

                    // A new log object is built for the Open transition, so the images appear only
                    // once, on the Created entry.
                    oIssueProcessLog = new IssueProcessLog();
                    oIssueProcessLog.PROCESS_ID = (int)ProcessRequest.ProcessTypes.Approval;
                    oIssueProcessLog.issueProcessHeader = new IssueProcessHeader();
                    oIssueProcessLog.issueProcessHeader.ISSUE_ID = nextId;
                    oIssueProcessLog.issueProcessHeader.SKIP_VALIDATION = (int)CEnumerator.DefectManagement.IssueProcessingValidations.ApproverValidation;
                    oIssueProcessLog.issueProcessHeader.ISSUE_STATUS = (int)CEnumerator.DefectManagement.IssueStatus.Open;
                    ProcessIssue(oIssueProcessLog);

                }
                else
                {
                    // Created
                    IssueProcessLog oIssueProcessLog = new IssueProcessLog();
                    // On the Draft path a single entry is recorded, with the Draft status chosen
                    // earlier and any stored images.
                    oIssueProcessLog.PROCESS_ID = (int)ProcessRequest.ProcessTypes.Approval;
                    oIssueProcessLog.issueProcessHeader = new IssueProcessHeader();
                    oIssueProcessLog.issueProcessHeader.ISSUE_ID = nextId;
                    oIssueProcessLog.issueProcessHeader.SKIP_VALIDATION = (int)CEnumerator.DefectManagement.IssueProcessingValidations.ApproverValidation;
                    oIssueProcessLog.issueProcessHeader.ISSUE_STATUS = intCurrentStatus;
                    if (lstIssueDocuments != null && lstIssueDocuments.Count > 0)
                    {
                        oIssueProcessLog.issueProcessImages = new List<IssueProcessImage>();
                        oIssueProcessLog.issueProcessImages.AddRange(lstIssueDocuments);
                    }
                    ProcessIssue(oIssueProcessLog);
                }

                // Custom properties are saved against the new issue id as an ISSUE object at
                // revision 0, using the caller's detail list. Failure here returns Failed even
                // though the issue rows already exist.
                if (oIssueList.customProperty != null && oIssueList.customProperty.Count > 0)
                {
                    oCustProps = new CustomProperty();
                    oCustProps.PROCESS_ID = oIssueList.PROCESS_ID;
                    oCustProps.CustomPropertyHeader = new CustomPropertyHeader();
                    oCustProps.CustomPropertyHeader.OBJECT_ID = nextId;
                    oCustProps.CustomPropertyHeader.OBJECT_TYPE = (int)CEnumerator.Objects.ISSUE;
                    oCustProps.CustomPropertyHeader.INT_REV_NO = 0;
                    oCustProps.CustomPropertyDetails = new List<CustomPropertyDetails>();
                    oCustProps.CustomPropertyDetails = oIssueList.customProperty;

                    CCustomProperties oCustomProperties = new CCustomProperties(ref moBaton);
                    if (oCustomProperties.SaveCustomProperties(oCustProps) != CEnumerator.ReturnCode.Succeeded)
                    {
                        return CEnumerator.ReturnCode.Failed;
                    }
                }

                //Universal Log call
                LogOperation(CEnumerator.DefectManagement.Operations.LogGenericMessage, "Issue '" + oIssueList.issueHeader.ISSUE_REF_NO + "' has been created.", oIssueList.issueHeader.ISSUE_ID.Value, (int)CEnumerator.Objects.ISSUE);
                // Success is set only after every write step above has succeeded or been skipped.
                enumRtnCde = CEnumerator.ReturnCode.Succeeded;
                // A Draft issue returns SucceededWithToolTip with message 115 when the creator is
                // the approver or no approver is set. For example, if the approver is the current
                // user but the target date is missing, the result is a tooltip; if the approver is
                // another user, the result is a plain Succeeded.
                if (intCurrentStatus == (int)CEnumerator.DefectManagement.IssueStatus.Draft && 
                    ((oIssueList.issueHeader.APPROVER!=null && oIssueList.issueHeader.APPROVER.HasValue && oIssueList.issueHeader.APPROVER.Value == moBaton.iUserId) || oIssueList.issueHeader.APPROVER==null))
                {
                    enumRtnCde = CEnumerator.ReturnCode.SucceededWithToolTip;
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.DEFECTMANAGEMENT, 115, null));
                }

            }
            catch (Exception ex)
            {
                // The exception text is passed as a tag to message 1, and the method then returns
                // whatever enumRtnCde holds at that point.
                lstMessageTags = new List<string>();
                lstMessageTags.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.DEFECTMANAGEMENT, 1, lstMessageTags));
            }
            finally
            {
                // Runs on every exit path, including the early returns inside try, so the
                // FunctionIn and FunctionOut diagnostics always come as a pair.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionOut);
                oDiagnostics = null;
                oDbManager = null;
                lstInsertStatement = null;
                oTools = null;
                lstMessageTags = null;
                oDocument = null;
                dataSet = null;
            }

            // Returns Failed, Succeeded or SucceededWithToolTip; the early returns inside try hand
            // back Failed directly.
            return enumRtnCde;
        }

        #endregion
    }
}
