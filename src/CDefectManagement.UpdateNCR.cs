/*
 * Applies a partial update to a nonconformance record and then notifies the affected users.
 * UpdateNCR checks the request and queues a header update and the removal and addition of linked
 * resolve, notification and closure users, images, documents, files and tasks into one list, which
 * it executes in a single ExecuteSQL call. Lookups that need the stored state before the change
 * (the previous approver, the image rows, the existing file links) run while the statements are
 * being queued. Lookups that need the saved result (type, reference number, status) run after the
 * batch. Custom properties, a log entry, deletion of unlinked files from storage and background
 * mail follow in that order. IsFileLinkedToNCR is the helper that decides which removed files are
 * also deleted from storage.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Remoting.Contexts;
using System.Threading.Tasks;
using System.Web;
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

namespace PelvaNix
{
    public partial class CDefectManagement
    {
         /// <summary>
         /// Returns Succeeded once the batch, the custom properties and the log step have
         /// completed, and Failed otherwise. Only the null-request path and the exception path add
         /// a message to moBaton.Messages in this method. The other Failed returns come straight
         /// from a callee's result and add nothing here. Every return, early or late, passes
         /// through the finally block.
         /// </summary>
         public CEnumerator.ReturnCode UpdateNCR(NCRList oNCRList)
        {
            // The diagnostics object shares the caller's baton. Its ProcessStart call inside the
            // try is paired with the ProcessEnd call in the finally block.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> lstSQL = null;
            List<string> lstParms = null;
            CTools oTools = null;
            int iNCRId = -1;
            DataSet dsParms = null;
            CMail oMailThread = null;
            CDocument oDoc = null;
            int iNewFileId = -1;
            List<string> lstMessages = null;
            List<NCRResolveUser> lstResUsers = null;
            List<NCRResolveUser> lstResUsersToAdd = null;
            List<NCRNotificationUser> lstNotifyUsers = null;
            List<NCRNotificationUser> lstNotifyUsersToAdd = null;
            List<NCRClosureUser> lstClosureUsers = null;
            List<NCRClosureUser> lstClosureUsersToAdd = null;
            List<NCRImage> lstNCRImages = null;
            List<NCRImage> lstNCRImagesToAdd = null;
            List<NCRDocument> lstNCRDocuments = null;
            List<NCRDocument> lstNCRDocumentsToAdd = null;
            List<NCRFile> lstNCRFiles = null;
            List<NCRFile> lstNCRFilesToAdd = null;
            List<int> lstFilesRemove = null;
            List<NCRTask> lstNCRTasks = null;
            List<NCRTask> lstNCRTasksToAdd = null;
            DataSet dsFile = null;
            DataRow dr = null;
            int iType = -1;
            MailList oMailList = null;
            MailRequest oMailRequest = null;
            // Mail lists are numbered from 1 in the order they are added, and each added list
            // bumps this counter. For example, an approver change plus new notification users
            // gives lists 1 (new approver), 2 (previous approver) and 3 (added notification
            // users).
            int iMailProcessId = 1;
            DataSet dsMailDetails = null;
            DataSet dsNCRStatus = null;
            int iNCRStatus = -1;
            // et starts as Failed, so every early return before the success assignment near the
            // end reports failure without having to set it.
            CEnumerator.ReturnCode et = CEnumerator.ReturnCode.Failed;
            CCustomProperties customProperty = new CCustomProperties(ref moBaton);
            Wrench_DataContract.CustomProperties.CustomProperty cp = null;
            // checkRefNo holds the approver stored before this update. It keeps -1 when the
            // request supplies no approver, because the lookup is skipped in that case.
            int checkRefNo = -1;
            // Becomes true as soon as any mail list gets at least one recipient. Only then is the
            // mail structure framed and sent.
            bool sentMail = false;
            // dsNewFile is reused as the parameter set for each link-table insert. It is replaced
            // with a new DataSet on every iteration, so parameters from an earlier row never carry
            // into the next insert.
            DataSet dsNewFile = null;
            string refnumber = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ProcessStart);
                // All helpers are built on the same moBaton, so any messages they record end up on
                // the baton the caller inspects.
                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                oMailThread = new CMail(ref moBaton);
                oDoc = new CDocument(ref moBaton);
                // A null request adds an error message and returns Failed. ValidateUpdateNCR then
                // handles the remaining checks before nativeheader values are used.
                if (oNCRList == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CONSTRUCTION_DEFECT_MANAGEMENT, (int)CEnumerator.Messages.X_MUST_NOT_BE_EMPTY, null, (int)CEnumerator.Utilities.Etc.Singular), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    return et;
                }

                // Validation runs only after the null check has passed. A Failed result returns
                // before any lookup or write touches the database.
                if (ValidateUpdateNCR(oNCRList) == CEnumerator.ReturnCode.Failed)
                    return et;

                // Every write statement is collected here first. Nothing is written until all
                // sections have been queued and the single ExecuteSQL call runs.
                lstSQL = new List<string>();
                // Collects the ids of files to delete from storage. Deletion happens only after
                // the batch has committed, so a failed batch never loses a file that is still
                // linked.
                lstFilesRemove = new List<int>();


                // NCR_ID is read with .Value, so the request must carry an id. Presumably
                // validation has already guaranteed it.
                iNCRId = oNCRList.nCRHeader.NCR_ID.Value;

                if (oNCRList.nCRHeader.APPROVER != null)
                {
                    dsParms = new DataSet();
                    CSQLManager.MakeParm(ref dsParms, "NCR_ID", CEnumerator.DBManager.DataTypes.INT, iNCRId.ToString(), CEnumerator.DBManager.DBOperators.IsEqualTo);
                    // This reads the approver stored before the update. It is only read when a new
                    // approver is supplied, so otherwise checkRefNo stays -1. It must run before
                    // the batch executes, because afterwards the row holds the new value. The mail
                    // section compares against it to detect an approver change and to notify the
                    // previous approver.
                    oDBManager.GetFieldValue<int>("NCR_HDR", "APPROVER", ref checkRefNo, dsParms);
                }



                // A new DataSet is used for the SET clause. This keeps the NCR_ID filter built for
                // the approver lookup out of the columns being updated.
                dsParms = new DataSet();
                // Only fields that are supplied get a SET entry. Null or empty values leave the
                // stored column unchanged rather than clearing it. LAST_EDITED_BY and
                // LAST_EDITED_ON are always set.
                if (!string.IsNullOrEmpty(oNCRList.nCRHeader.NCR_REF_NO))
                {
                    CSQLManager.MakeParm(ref dsParms, "NCR_REF_NO", CEnumerator.DBManager.DataTypes.VARCHAR, oNCRList.nCRHeader.NCR_REF_NO.ToString(), CEnumerator.DBManager.DBOperators.IsEqualTo);
                }
                if (!string.IsNullOrEmpty(oNCRList.nCRHeader.NCR_DESCRIPTION))
                {
                    CSQLManager.MakeParm(ref dsParms, "NCR_DESCRIPTION", CEnumerator.DBManager.DataTypes.VARCHAR, oNCRList.nCRHeader.NCR_DESCRIPTION.ToString(), CEnumerator.DBManager.DBOperators.IsEqualTo);
                }
                if (oNCRList.nCRHeader.DEFECT_CATEGORY_ID != null)
                    CSQLManager.MakeParm(ref dsParms, "DEFECT_CATEGORY_ID", CEnumerator.DBManager.DataTypes.INT, oNCRList.nCRHeader.DEFECT_CATEGORY_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.IsEqualTo);
                if (oNCRList.nCRHeader.ORIGIN_ID != null)
                    CSQLManager.MakeParm(ref dsParms, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.INT, oNCRList.nCRHeader.ORIGIN_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.IsEqualTo);
                if (oNCRList.nCRHeader.ORD_AREA_ID != null)
                    CSQLManager.MakeParm(ref dsParms, "ORD_AREA_ID", CEnumerator.DBManager.DataTypes.INT, oNCRList.nCRHeader.ORD_AREA_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.IsEqualTo);
                // Unlike NCR_REF_NO and NCR_DESCRIPTION, this field and the other string fields
                // below are checked only for null. An empty string therefore passes through and
                // becomes the new stored value.
                if (oNCRList.nCRHeader.NCR_LOCATION != null)
                {
                    CSQLManager.MakeParm(ref dsParms, "NCR_LOCATION", CEnumerator.DBManager.DataTypes.VARCHAR, oNCRList.nCRHeader.NCR_LOCATION.ToString(), CEnumerator.DBManager.DBOperators.IsEqualTo);
                }
                if (oNCRList.nCRHeader.NCR_PRIORITY != null)
                    CSQLManager.MakeParm(ref dsParms, "NCR_PRIORITY", CEnumerator.DBManager.DataTypes.INT, oNCRList.nCRHeader.NCR_PRIORITY.Value.ToString(), CEnumerator.DBManager.DBOperators.IsEqualTo);
                // The date reaches MakeParm as text from DateTime.ToString(), which uses the
                // current culture, with the parameter typed as DATETIME.
                if (oNCRList.nCRHeader.TARGET_DATE != null)
                {
                    CSQLManager.MakeParm(ref dsParms, "TARGET_DATE", CEnumerator.DBManager.DataTypes.DATETIME, oNCRList.nCRHeader.TARGET_DATE.Value.ToString(), CEnumerator.DBManager.DBOperators.IsEqualTo);
                }
                if (oNCRList.nCRHeader.NCR_REMARKS != null)
                {
                    CSQLManager.MakeParm(ref dsParms, "NCR_REMARKS", CEnumerator.DBManager.DataTypes.VARCHAR, oNCRList.nCRHeader.NCR_REMARKS.ToString(), CEnumerator.DBManager.DBOperators.IsEqualTo);
                }
                if (oNCRList.nCRHeader.SEVERITY != null)
                    CSQLManager.MakeParm(ref dsParms, "SEVERITY", CEnumerator.DBManager.DataTypes.INT, oNCRList.nCRHeader.SEVERITY.Value.ToString(), CEnumerator.DBManager.DBOperators.IsEqualTo);
                // Setting APPROVER here is what changes the stored value once the batch runs. This
                // is why checkRefNo was read earlier.
                if (oNCRList.nCRHeader.APPROVER != null)
                    CSQLManager.MakeParm(ref dsParms, "APPROVER", CEnumerator.DBManager.DataTypes.INT, oNCRList.nCRHeader.APPROVER.Value.ToString(), CEnumerator.DBManager.DBOperators.IsEqualTo);

                if (oNCRList.nCRHeader.SPECIALISATION_ID != null)
                    CSQLManager.MakeParm(ref dsParms, "SPECIALISATION_ID", CEnumerator.DBManager.DataTypes.INT, oNCRList.nCRHeader.SPECIALISATION_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.IsEqualTo);
                if (oNCRList.nCRHeader.VENDOR_ID != null)
                    CSQLManager.MakeParm(ref dsParms, "VENDOR_ID", CEnumerator.DBManager.DataTypes.INT, oNCRList.nCRHeader.VENDOR_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.IsEqualTo);

                if (oNCRList.nCRHeader.PENALTY != null)
                {
                    CSQLManager.MakeParm(ref dsParms, "PENALTY", CEnumerator.DBManager.DataTypes.VARCHAR
                      , oNCRList.nCRHeader.PENALTY.ToString(), CEnumerator.DBManager.DBOperators.IsEqualTo);
                }
                if (oNCRList.nCRHeader.ROOT_CAUSE != null)
                {
                    CSQLManager.MakeParm(ref dsParms, "ROOT_CAUSE", CEnumerator.DBManager.DataTypes.VARCHAR
                      , oNCRList.nCRHeader.ROOT_CAUSE.ToString(), CEnumerator.DBManager.DBOperators.IsEqualTo);
                }

                if (oNCRList.nCRHeader.COMPLIANCE_DURATION != null)
                {
                    // These two fields call ToString() on the property itself rather than on
                    // .Value. Because of the null check above, the text is the value's own.
                    CSQLManager.MakeParm(ref dsParms, "COMPLIANCE_DURATION", CEnumerator.DBManager.DataTypes.DOUBLE
                      , oNCRList.nCRHeader.COMPLIANCE_DURATION.ToString(), CEnumerator.DBManager.DBOperators.IsEqualTo);
                }

                if (oNCRList.nCRHeader.COMPLIANCE_DURATION_TYPE != null)
                {
                    CSQLManager.MakeParm(ref dsParms, "COMPLIANCE_DURATION_TYPE", CEnumerator.DBManager.DataTypes.INT
                      , oNCRList.nCRHeader.COMPLIANCE_DURATION_TYPE.ToString(), CEnumerator.DBManager.DBOperators.IsEqualTo);
                }

                if (oNCRList.nCRHeader.PARENT_TASK_ID != null)
                    CSQLManager.MakeParm(ref dsParms, "PARENT_TASK_ID", CEnumerator.DBManager.DataTypes.INT, oNCRList.nCRHeader.PARENT_TASK_ID.ToString(), CEnumerator.DBManager.DBOperators.IsEqualTo);
                // When the request supplies CREATED_ON, the stored creation time is overwritten
                // like any other field.
                if (oNCRList.nCRHeader.CREATED_ON != null)
                {
                    CSQLManager.MakeParm(ref dsParms, "CREATED_ON", CEnumerator.DBManager.DataTypes.DATETIME, oNCRList.nCRHeader.CREATED_ON.Value.ToString(), CEnumerator.DBManager.DBOperators.IsEqualTo);
                }
                // The editor and edit time are added on every call. The SET clause therefore
                // always has at least these two entries, and the header statement is queued even
                // when no other field changed.
                CSQLManager.MakeParm(ref dsParms, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.INT, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.IsEqualTo);
                // The edit time comes from oTools at seconds accuracy, not from the request.
                CSQLManager.MakeParm(ref dsParms, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(CEnumerator.TimeAccuracy.DateTimeSeconds), CEnumerator.DBManager.DBOperators.IsEqualTo);


                lstParms = new List<string>();
                // The SET clause is built with the client time zone, which is presumably applied
                // to the datetime parameters.
                lstParms.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsParms));
                // The header template takes positional parameters: the SET clause first, then the
                // id of the record it targets.
                lstParms.Add(iNCRId.ToString());

                // The header update is queued before any link change, so it runs first in the
                // batch.
                lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.CONSTRUCTION_DEFECT_MANAGEMENT,
                    CEnumerator.SPTypes.NCR_UPDATE_NCRHDR, lstParms));

                // A null or empty collection skips both its removals and its additions.
                if (oNCRList.nCRResolveUsers != null && oNCRList.nCRResolveUsers.Count > 0)
                {
                    lstResUsers = new List<NCRResolveUser>();
                    // Each collection is split by OPERATION_ID into removals and additions.
                    // Entries with any other operation are ignored.
                    lstResUsers = oNCRList.nCRResolveUsers.Where(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.Operations.REMOVE_RESOLVE_USER).ToList();
                    // Each removal becomes its own statement, keyed by the record id and the user
                    // id.
                    for (int i = 0; i < lstResUsers.Count; i++)
                    {
                        lstParms = new List<string>();
                        lstParms.Add(iNCRId.ToString());
                        lstParms.Add(lstResUsers[i].USER_ID.ToString());

                        lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.CONSTRUCTION_DEFECT_MANAGEMENT,
                            CEnumerator.SPTypes.NCR_REMOVE_NCR_RESUSERS, lstParms));
                    }
                    // Removals are queued before additions. A user listed with both operations is
                    // therefore deleted first and then inserted again, which leaves the link in
                    // place.
                    lstResUsersToAdd = new List<NCRResolveUser>();
                    // Additions read USER_ID.Value, so every entry marked for addition must carry
                    // a user id.
                    lstResUsersToAdd = oNCRList.nCRResolveUsers.Where(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.Operations.ADD_RESOLVE_USER).ToList();
                    for (int i = 0; i < lstResUsersToAdd.Count; i++)
                    {
                        dsNewFile = new System.Data.DataSet();
                        CSQLManager.MakeParm(ref dsNewFile, "NCR_ID", CEnumerator.DBManager.DataTypes.INT, iNCRId.ToString(), CEnumerator.DBManager.DBOperators.IsEqualTo);
                        CSQLManager.MakeParm(ref dsNewFile, "USER_ID", CEnumerator.DBManager.DataTypes.INT, lstResUsersToAdd[i].USER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.IsEqualTo);
                        // The additions are plain inserts into the link table built from the
                        // parameter set. Nothing in this method checks for duplicate links.
                        lstSQL.Add(CSQLManager.GetSQL("NCR_RESOLVE_USERS", dsNewFile));
                    }
                }

                // Notification users follow the same remove-then-add pattern. Both of these lists
                // stay alive after the batch, because the mail section notifies the removed users
                // and the newly added ones.
                if (oNCRList.nCRNotificationUsers != null && oNCRList.nCRNotificationUsers.Count > 0)
                {
                    lstNotifyUsers = new List<NCRNotificationUser>();
                    lstNotifyUsers = oNCRList.nCRNotificationUsers.Where(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.Operations.REMOVE_NOTIFICATION_USER).ToList();
                    for (int i = 0; i < lstNotifyUsers.Count; i++)
                    {
                        lstParms = new List<string>();
                        lstParms.Add(iNCRId.ToString());
                        lstParms.Add(lstNotifyUsers[i].USER_ID.ToString());

                        lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.CONSTRUCTION_DEFECT_MANAGEMENT,
                            CEnumerator.SPTypes.NCR_REMOVE_NCR_NOTIFICATIONUSERS, lstParms));
                    }
                    lstNotifyUsersToAdd = new List<NCRNotificationUser>();
                    lstNotifyUsersToAdd = oNCRList.nCRNotificationUsers.Where(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.Operations.ADD_NOTIFICATION_USER).ToList();
                    for (int i = 0; i < lstNotifyUsersToAdd.Count; i++)
                    {
                        dsNewFile = new System.Data.DataSet();
                        CSQLManager.MakeParm(ref dsNewFile, "NCR_ID", CEnumerator.DBManager.DataTypes.INT, iNCRId.ToString(), CEnumerator.DBManager.DBOperators.IsEqualTo);
                        CSQLManager.MakeParm(ref dsNewFile, "USER_ID", CEnumerator.DBManager.DataTypes.INT, lstNotifyUsersToAdd[i].USER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.IsEqualTo);
                        lstSQL.Add(CSQLManager.GetSQL("NCR_NOTIFICATION_USERS", dsNewFile));
                    }
                }

                // Closure users are handled the same way. Removed closure users are mailed later,
                // while added closure users are not.
                if (oNCRList.nCRClosureUsers != null && oNCRList.nCRClosureUsers.Count > 0)
                {
                    lstClosureUsers = new List<NCRClosureUser>();
                    lstClosureUsers = oNCRList.nCRClosureUsers.Where(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.Operations.REMOVE_CLOSURE_USER).ToList();
                    for (int i = 0; i < lstClosureUsers.Count; i++)
                    {
                        lstParms = new List<string>();
                        lstParms.Add(iNCRId.ToString());
                        lstParms.Add(lstClosureUsers[i].USER_ID.ToString());

                        lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.CONSTRUCTION_DEFECT_MANAGEMENT,
                            CEnumerator.SPTypes.NCR_REMOVE_NCR_CLOSUREUSERS, lstParms));
                    }
                    lstClosureUsersToAdd = new List<NCRClosureUser>();
                    lstClosureUsersToAdd = oNCRList.nCRClosureUsers.Where(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.Operations.ADD_CLOSURE_USER).ToList();
                    for (int i = 0; i < lstClosureUsersToAdd.Count; i++)
                    {
                        dsNewFile = new System.Data.DataSet();
                        CSQLManager.MakeParm(ref dsNewFile, "NCR_ID", CEnumerator.DBManager.DataTypes.INT, iNCRId.ToString(), CEnumerator.DBManager.DBOperators.IsEqualTo);
                        CSQLManager.MakeParm(ref dsNewFile, "USER_ID", CEnumerator.DBManager.DataTypes.INT, lstClosureUsersToAdd[i].USER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.IsEqualTo);
                        lstSQL.Add(CSQLManager.GetSQL("NCR_CLOSURE_USERS", dsNewFile));
                    }
                }

                if (oNCRList.nCRImages != null && oNCRList.nCRImages.Count > 0)
                {
                    lstNCRImages = new List<NCRImage>();
                    lstNCRImages = oNCRList.nCRImages.Where(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.Operations.REMOVE_IMAGE).ToList();
                    // The bulk lookup runs only when at least one removal exists. Otherwise dsFile
                    // stays null and the removal loop below runs zero times.
                    if (lstNCRImages.Count() > 0)
                    {
                        dsFile = new DataSet();
                        lstParms = new List<string>();
                        lstParms.Add(string.Join(",", lstNCRImages.Select(X => X.FILE_ID).ToList()));
                        // One bulk query fetches the image rows for all removed file ids at once.
                        // For example, removed ids 12 and 40 are joined as "12,40". The result
                        // then decides per image whether to soft-delete or to unlink.
                        dsFile = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CONSTRUCTION_DEFECT_MANAGEMENT, CEnumerator.SPTypes.NCR_GET_NCR_IMAGE_BULK, lstParms), false);
                    }
                    for (int i = 0; i < lstNCRImages.Count; i++)
                    {
                        // The link check runs before the batch executes, so it sees the link as it
                        // still exists. Only files actually linked to this record are queued for
                        // physical deletion later. A removal request for an unlinked file still
                        // queues the unlink statement but deletes no file.
                        if (IsFileLinkedToNCR(oDBManager, "NCR_IMAGES", iNCRId, lstNCRImages[i].FILE_ID.Value))
                            lstFilesRemove.Add(lstNCRImages[i].FILE_ID.Value);
                        if (dsFile != null && dsFile.Tables.Count > 0 && dsFile.Tables[0].Rows.Count > 0)
                        {
                            DataTable dt = dsFile.Tables[0];
                            // When the bulk result has a row for this record and file, the image
                            // is soft-deleted by setting IS_DELETED to 1. When there is no
                            // matching row, or the bulk result is empty, the link row is removed
                            // instead.
                            DataRow[] rows = dt.Select("NCR_ID = " + iNCRId + " AND FILE_ID= " + lstNCRImages[i].FILE_ID.ToString());
                            if (rows != null && rows.Length > 0)
                            {
                                dsNewFile = new DataSet();
                                CSQLManager.MakeParm(ref dsNewFile, "IS_DELETED", CEnumerator.DBManager.DataTypes.INT, "1", CEnumerator.DBManager.DBOperators.IsEqualTo);
                                // The soft-delete template takes three positional parameters: the
                                // one-entry SET clause (IS_DELETED = 1), the record id and the
                                // file id.
                                lstParms = new List<string>();
                                lstParms.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsNewFile));
                                lstParms.Add(iNCRId.ToString());
                                lstParms.Add(lstNCRImages[i].FILE_ID.ToString());
                                lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.CONSTRUCTION_DEFECT_MANAGEMENT,
                                    CEnumerator.SPTypes.NCR_UPDATE_NCRIMAGE, lstParms));
                            }
                            else
                            {
                                // The unlink template takes only the record id and the file id.
                                lstParms = new List<string>();
                                lstParms.Add(iNCRId.ToString());
                                lstParms.Add(lstNCRImages[i].FILE_ID.ToString());

                                lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.CONSTRUCTION_DEFECT_MANAGEMENT,
                                    CEnumerator.SPTypes.NCR_REMOVE_NCRIMAGE, lstParms));
                            }
                        }
                        else
                        {
                            // When the bulk lookup returned no rows, every requested image removal
                            // takes this unlink path.
                            lstParms = new List<string>();
                            lstParms.Add(iNCRId.ToString());
                            lstParms.Add(lstNCRImages[i].FILE_ID.ToString());

                            lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.CONSTRUCTION_DEFECT_MANAGEMENT,
                                CEnumerator.SPTypes.NCR_REMOVE_NCRIMAGE, lstParms));
                        }
                    }


                    // Image additions are queued after all image removals, so within one request a
                    // removal never cancels an addition.
                    lstNCRImagesToAdd = new List<NCRImage>();
                    lstNCRImagesToAdd = oNCRList.nCRImages.Where(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.Operations.ADD_IMAGE).ToList();
                    // oDoc is replaced here with a new instance. The files section and the later
                    // storage deletion use this instance rather than the one created at the start.
                    oDoc = new CDocument(ref moBaton);
                    for (int i = 0; i < lstNCRImagesToAdd.Count; i++)
                    {
                        // Reset for each entry so that each image starts at -1 rather than
                        // inheriting the id from the previous image.
                        iNewFileId = -1;

                        if (!string.IsNullOrEmpty(lstNCRImagesToAdd[i].TEMP_FILE_URL))
                        {
                            // A non-empty temporary url means a new upload. ManageFile stores it
                            // and returns the new file id through iNewFileId. Any failure aborts
                            // the whole update before anything is written, because the queued
                            // statements have not yet executed.
                            if (oDoc.ManageFile(CEnumerator.Document.DocumentType.VENDOR, lstNCRImagesToAdd[i].ORIGINAL_FILE_NAME, lstNCRImagesToAdd[i].TEMP_FILE_URL, "", 0,
                                ref iNewFileId, "", -1, "", lstNCRImagesToAdd[i].FILE_BASE64_STRING, 0, 0, 0f, null, -1, -1) != CEnumerator.ReturnCode.Succeeded)
                                return et;
                        }
                        else
                        {
                            // Without an upload, an existing file id is reused. If FILE_ID is null
                            // or not numeric, TryParse yields 0, and the iNewFileId > 0 check then
                            // skips the insert.
                            int.TryParse(lstNCRImagesToAdd[i].FILE_ID.ToString(), out iNewFileId);
                        }

                        // Only a positive id produces a link row. For example, an upload that
                        // returns 55 inserts NCR_IMAGES (NCR_ID, 55, PRINTED), while a FILE_ID
                        // that parses to 0 is skipped.
                        if (iNewFileId > 0)
                        {
                            dsParms = new DataSet();
                            CSQLManager.MakeParm(ref dsParms, "NCR_ID", CEnumerator.DBManager.DataTypes.INT, iNCRId.ToString(), CEnumerator.DBManager.DBOperators.IsEqualTo);
                            CSQLManager.MakeParm(ref dsParms, "FILE_ID", CEnumerator.DBManager.DataTypes.INT, iNewFileId.ToString(), CEnumerator.DBManager.DBOperators.IsEqualTo);
                            // Every image added through an update is stored with the PRINTED image
                            // type.
                            CSQLManager.MakeParm(ref dsParms, "IMAGE_TYPE", CEnumerator.DBManager.DataTypes.INT, ((int)CEnumerator.DefectManagement.ImageTypes.PRINTED).ToString(), CEnumerator.DBManager.DBOperators.IsEqualTo);

                            lstSQL.Add(CSQLManager.GetSQL("NCR_IMAGES", dsParms));
                        }
                    }
                }
                // Documents are linked by IDOC_ID. Removing one only deletes the link row and
                // queues nothing for storage deletion.
                if (oNCRList.nCRDocuments != null && oNCRList.nCRDocuments.Count > 0)
                {
                    lstNCRDocuments = new List<NCRDocument>();
                    lstNCRDocuments = oNCRList.nCRDocuments.Where(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.Operations.REMOVE_DOCUMENT).ToList();
                    for (int i = 0; i < lstNCRDocuments.Count; i++)
                    {
                        lstParms = new List<string>();
                        lstParms.Add(iNCRId.ToString());
                        lstParms.Add(lstNCRDocuments[i].IDOC_ID.ToString());

                        lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.CONSTRUCTION_DEFECT_MANAGEMENT,
                            CEnumerator.SPTypes.NCR_REMOVE_NCRDOCUMENT, lstParms));
                    }
                    lstNCRDocumentsToAdd = new List<NCRDocument>();
                    lstNCRDocumentsToAdd = oNCRList.nCRDocuments.Where(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.Operations.ADD_DOCUMENT).ToList();
                    for (int i = 0; i < lstNCRDocumentsToAdd.Count; i++)
                    {
                        dsNewFile = new System.Data.DataSet();
                        CSQLManager.MakeParm(ref dsNewFile, "NCR_ID", CEnumerator.DBManager.DataTypes.INT, iNCRId.ToString(), CEnumerator.DBManager.DBOperators.IsEqualTo);
                        // IDOC_ID.Value is read, so every document marked for addition must carry
                        // an id.
                        CSQLManager.MakeParm(ref dsNewFile, "IDOC_ID", CEnumerator.DBManager.DataTypes.INT, lstNCRDocumentsToAdd[i].IDOC_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.IsEqualTo);
                        lstSQL.Add(CSQLManager.GetSQL("NCR_DOCS", dsNewFile));
                    }
                }
                // Unlike images, file removals have no soft-delete branch. Every requested removal
                // queues the unlink statement.
                if (oNCRList.nCRFiles != null && oNCRList.nCRFiles.Count > 0)
                {
                    lstNCRFiles = new List<NCRFile>();
                    lstNCRFiles = oNCRList.nCRFiles.Where(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.Operations.REMOVE_FILE).ToList();
                    for (int i = 0; i < lstNCRFiles.Count; i++)
                    {
                        lstParms = new List<string>();
                        lstParms.Add(iNCRId.ToString());
                        lstParms.Add(lstNCRFiles[i].FILE_ID.ToString());

                        // The link is checked before the unlink statement runs, for the same
                        // reason as for images. Files that were never linked are not deleted from
                        // storage.
                        if (IsFileLinkedToNCR(oDBManager, "NCR_FILES", iNCRId, lstNCRFiles[i].FILE_ID.Value))
                            lstFilesRemove.Add(lstNCRFiles[i].FILE_ID.Value);
                        lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.CONSTRUCTION_DEFECT_MANAGEMENT,
                            CEnumerator.SPTypes.NCR_REMOVE_NCRFIL, lstParms));
                    }
                    lstNCRFilesToAdd = new List<NCRFile>();
                    lstNCRFilesToAdd = oNCRList.nCRFiles.Where(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.Operations.ADD_FILE).ToList();
                    for (int i = 0; i < lstNCRFilesToAdd.Count; i++)
                    {
                        iNewFileId = -1;
                        if (!string.IsNullOrEmpty(lstNCRFilesToAdd[i].TEMP_FILE_URL))
                        {
                            // Same upload path as for images, except that the base64 argument is
                            // passed as an empty string instead of the entry's content.
                            if (oDoc.ManageFile(CEnumerator.Document.DocumentType.VENDOR, lstNCRFilesToAdd[i].ORIGINAL_FILE_NAME, lstNCRFilesToAdd[i].TEMP_FILE_URL, "", 0,
                                ref iNewFileId, "", -1, "", "", 0, 0, 0f, null, -1, -1) != CEnumerator.ReturnCode.Succeeded)
                                return et;
                        }
                        else
                        {
                            // The same TryParse fallback as for images. A missing or non-numeric
                            // id gives 0, which the check below skips.
                            int.TryParse(lstNCRFilesToAdd[i].FILE_ID.ToString(), out iNewFileId);
                        }
                        if (iNewFileId > 0)
                        {
                            dsNewFile = new DataSet();
                            CSQLManager.MakeParm(ref dsNewFile, "NCR_ID", CEnumerator.DBManager.DataTypes.INT, iNCRId.ToString(), CEnumerator.DBManager.DBOperators.IsEqualTo);
                            CSQLManager.MakeParm(ref dsNewFile, "FILE_ID", CEnumerator.DBManager.DataTypes.INT, iNewFileId.ToString(), CEnumerator.DBManager.DBOperators.IsEqualTo);
                            lstSQL.Add(CSQLManager.GetSQL("NCR_FILES", dsNewFile));
                        }
                    }
                }
                // Tasks are plain link rows keyed by TASK_ID. Additions read TASK_ID.Value, so
                // every added task must carry an id.
                if (oNCRList.nCRTasks != null && oNCRList.nCRTasks.Count > 0)
                {
                    lstNCRTasks = new List<NCRTask>();
                    lstNCRTasks = oNCRList.nCRTasks.Where(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.Operations.REMOVE_TASK).ToList();
                    for (int i = 0; i < lstNCRTasks.Count; i++)
                    {
                        lstParms = new List<string>();
                        lstParms.Add(iNCRId.ToString());
                        lstParms.Add(lstNCRTasks[i].TASK_ID.ToString());

                        lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.CONSTRUCTION_DEFECT_MANAGEMENT,
                            CEnumerator.SPTypes.NCR_REMOVE_TASK, lstParms));
                    }
                    lstNCRTasksToAdd = new List<NCRTask>();
                    lstNCRTasksToAdd = oNCRList.nCRTasks.Where(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.Operations.ADD_TASK).ToList();
                    for (int i = 0; i < lstNCRTasksToAdd.Count; i++)
                    {
                        dsNewFile = new System.Data.DataSet();
                        CSQLManager.MakeParm(ref dsNewFile, "NCR_ID", CEnumerator.DBManager.DataTypes.INT, iNCRId.ToString(), CEnumerator.DBManager.DBOperators.IsEqualTo);
                        CSQLManager.MakeParm(ref dsNewFile, "TASK_ID", CEnumerator.DBManager.DataTypes.INT, lstNCRTasksToAdd[i].TASK_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.IsEqualTo);
                        lstSQL.Add(CSQLManager.GetSQL("NCR_TASKS", dsNewFile));
                    }
                }

                // All header, user, image, document, file and task statements run here in one
                // ExecuteSQL call, in the order they were queued: header first, then removals
                // before additions within each collection. A failure returns Failed before custom
                // properties, logging, file deletion or mail happen.
                if (lstSQL.Count > 0)
                {
                    if (oDBManager.ExecuteSQL(lstSQL) == CEnumerator.ReturnCode.Failed)
                        return et;
                }

                // The type is read from the stored header after the update. The custom property
                // object type and the log text depend on it: 2 selects quality and 1 selects
                // safety. Any other value leaves OBJECT_TYPE unset and writes no log entry.
                dsParms = new DataSet();
                CSQLManager.MakeParm(ref dsParms, "NCR_ID", CEnumerator.DBManager.DataTypes.INT, iNCRId.ToString(), CEnumerator.DBManager.DBOperators.IsEqualTo);
                // iType stays -1 when no header row is found, which falls into the case that sets
                // no object type and writes no log entry.
                oDBManager.GetFieldValue<int>("NCR_HDR", "NCR_TYPE_ID", ref iType, dsParms);

                // Custom properties are saved only when at least one detail is supplied. This runs
                // after the batch, so a failure here returns Failed with the header and link
                // changes already stored.
                if (oNCRList.customProperty != null && oNCRList.customProperty.Count > 0)
                {
                    cp = new Wrench_DataContract.CustomProperties.CustomProperty();
                    // The request's PROCESS_ID is copied onto the custom property object
                    // unchanged.
                    cp.PROCESS_ID = oNCRList.PROCESS_ID;
                    cp.CustomPropertyHeader = new Wrench_DataContract.CustomProperties.CustomPropertyHeader();
                    cp.CustomPropertyHeader.OBJECT_ID = oNCRList.nCRHeader.NCR_ID.Value;
                    if (iType == 2)
                        cp.CustomPropertyHeader.OBJECT_TYPE = Convert.ToInt32(CEnumerator.CustomProperties.ObjectTypes.NCR_QUALITY);
                    else if (iType == 1)
                        cp.CustomPropertyHeader.OBJECT_TYPE = Convert.ToInt32(CEnumerator.CustomProperties.ObjectTypes.NCR_SAFETY);
                    // The revision number is always sent as 0, and the details are passed through
                    // exactly as the request supplied them.
                    cp.CustomPropertyHeader.INT_REV_NO = 0;
                    cp.CustomPropertyDetails = oNCRList.customProperty;

                    if (customProperty.SaveCustomProperties(cp) != CEnumerator.ReturnCode.Succeeded)
                        return et;
                }

                // When no reference number was supplied, the stored one is read so the log message
                // can still name the record.
                if (string.IsNullOrEmpty(oNCRList.nCRHeader.NCR_REF_NO))
                {
                    dsParms = new DataSet();
                    CSQLManager.MakeParm(ref dsParms, "NCR_ID", CEnumerator.DBManager.DataTypes.INT, iNCRId.ToString(), CEnumerator.DBManager.DBOperators.IsEqualTo);
                    oDBManager.GetFieldValue<string>("NCR_HDR", "NCR_REF_NO", ref refnumber, dsParms);
                }
                else
                {
                    refnumber = oNCRList.nCRHeader.NCR_REF_NO;
                }
                // The log text is chosen by the same iType as the custom property object type, so
                // both follow the type read after the update.
                if (iType == 2)
                    LogOperation(CEnumerator.DefectManagement.Operations.UPDATE, "NonConformance Quality '" + refnumber + "' has been updated.",
                        oNCRList.nCRHeader.NCR_ID.Value, 71);
                else if (iType == 1)
                    LogOperation(CEnumerator.DefectManagement.Operations.UPDATE, "NonConformance Safety '" + refnumber + "' has been updated.",
                        oNCRList.nCRHeader.NCR_ID.Value, 71);


                et = CEnumerator.ReturnCode.Succeeded;
                // Success is set before the file deletion, so a failed DeleteFile still returns
                // Succeeded. By that point the database changes are already saved.
                if (lstFilesRemove != null && lstFilesRemove.Count > 0)
                {
                    // An id can be queued both as a removed image and as a removed file. Distinct
                    // keeps one delete row per file. PROCESS_ID numbers the rows from 1 in list
                    // order.
                    lstFilesRemove = lstFilesRemove.Distinct().ToList();
                    dsFile = oDoc.GetSchemaDeleteFile();
                    // Example: removed image 12, removed file 40 and removed file 12 give [12, 40,
                    // 12], then [12, 40] after Distinct. That yields the rows (PROCESS_ID 1,
                    // FILE_ID 12) and (PROCESS_ID 2, FILE_ID 40).
                    for (int i = 0; i < lstFilesRemove.Count; i++)
                    {
                        dr = null;
                        dr = dsFile.Tables["INPUT_MAIN"].NewRow();
                        dr["PROCESS_ID"] = i + 1;
                        dr["FILE_ID"] = lstFilesRemove[i];
                        dsFile.Tables["INPUT_MAIN"].Rows.Add(dr);
                        // AcceptChanges after each Add leaves every row in the Unchanged state
                        // when the set reaches DeleteFile.
                        dsFile.AcceptChanges();
                    }
                    // A failed deletion returns immediately with the Succeeded already set, and it
                    // skips the whole mail section.
                    if (oDoc.DeleteFile(dsFile) != CEnumerator.ReturnCode.Succeeded)
                        return et;
                }

                // The header is read again after the update, narrowed by FilterFields to
                // NCR_STATUS and NOTIFICATION_STATUS. The mail decision therefore uses the saved
                // state.
                lstParms = new List<string>();
                lstParms.Add(iNCRId.ToString());
                dsNCRStatus = new DataSet();
                dsNCRStatus = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.CONSTRUCTION_DEFECT_MANAGEMENT,
                    CEnumerator.SPTypes.NCR_GET_NCRHDR, lstParms), "NCR_STATUS,NOTIFICATION_STATUS"), false);
                // When no header row comes back, no mail is built and the result stays Succeeded.
                if (dsNCRStatus != null && dsNCRStatus.Tables.Count > 0 && dsNCRStatus.Tables[0].Rows.Count > 0)
                {
                    // A status that is missing or not numeric parses to 0 and is compared against
                    // PENDING like any other value.
                    int.TryParse(dsNCRStatus.Tables[0].Rows[0]["NCR_STATUS"].ToString(), out iNCRStatus);
                    // Mail is sent when the status is anything other than pending. A pending
                    // record only triggers mail when NOTIFICATION_STATUS is "1". Both values are
                    // read after the update is saved.
                    if (iNCRStatus != (int)CEnumerator.DefectManagement.Status.PENDING || (iNCRStatus == (int)CEnumerator.DefectManagement.Status.PENDING && dsNCRStatus.Tables[0].Rows[0]["NOTIFICATION_STATUS"].ToString() == "1"))
                    {
                        // Up to three mail lists are built, each with OPERATION_ID 97 and the
                        // record id as its object: sub-operation 1 for the new approver, 4 for
                        // removed users and the previous approver, and 2 for newly added
                        // notification users.
                        oMailRequest = new MailRequest();
                        oMailRequest.mailList = new List<MailList>();

                        // Mail to the newly assigned approver
                        if (oNCRList.nCRHeader.APPROVER != null && oNCRList.nCRHeader.APPROVER.Value != checkRefNo)
                        {
                            oMailList = new MailList();
                            oMailList.PROCESS_ID = iMailProcessId;
                            oMailList.mailHeader = new MailHeader { OBJECT_ID = new List<int> { iNCRId }, OPERATION_ID = 97, SUB_OPERATION_ID = 1, EXT_MAIL_TYPE = 1, CONTENT_TYPE = 1 };
                            oMailList.mailInternalUsers = new List<MailInternalUser>();
                            oMailList.mailInternalUsers.Add(new MailInternalUser { USER_ID = oNCRList.nCRHeader.APPROVER.Value, MAIL_MODE = 0 });
                            oMailRequest.mailList.Add(oMailList);
                            iMailProcessId++;
                            sentMail = true;
                        }

                        // Mail to the removed users and the previous approver
                        if ((lstNotifyUsers != null && lstNotifyUsers.Count > 0)
                            || (lstClosureUsers != null && lstClosureUsers.Count > 0)
                            || (oNCRList.nCRHeader.APPROVER != null && oNCRList.nCRHeader.APPROVER.Value != checkRefNo))
                        {
                            oMailList = new MailList();
                            oMailList.PROCESS_ID = iMailProcessId;
                            oMailList.mailHeader = new MailHeader { OBJECT_ID = new List<int> { iNCRId }, OPERATION_ID = 97, SUB_OPERATION_ID = 4, EXT_MAIL_TYPE = 1, CONTENT_TYPE = 1 };
                            oMailList.mailInternalUsers = new List<MailInternalUser>();
                            if (lstNotifyUsers != null && lstNotifyUsers.Count > 0)
                            {
                                oMailList.mailInternalUsers.AddRange(lstNotifyUsers.Select(x => new MailInternalUser { USER_ID = x.USER_ID.Value, MAIL_MODE = 0 }));
                                sentMail = true;
                            }
                            if (lstClosureUsers != null && lstClosureUsers.Count > 0)
                            {
                                oMailList.mailInternalUsers.AddRange(lstClosureUsers.Select(x => new MailInternalUser { USER_ID = x.USER_ID.Value, MAIL_MODE = 0 }));
                                sentMail = true;
                            }
                            // The previous approver is only added when one was stored. checkRefNo
                            // stays -1 when no approver was supplied, and it stays at or below 0
                            // when the stored value was empty. In those cases nothing is added.
                            if (checkRefNo > 0 && oNCRList.nCRHeader.APPROVER.Value != checkRefNo)
                            {
                                oMailList.mailInternalUsers.Add(new MailInternalUser { USER_ID = checkRefNo, MAIL_MODE = 0 });
                                sentMail = true;
                            }
                            oMailRequest.mailList.Add(oMailList);
                            iMailProcessId++;
                        }

                        // Mail to the newly added notification users
                        if (lstNotifyUsersToAdd != null && lstNotifyUsersToAdd.Count > 0)
                        {
                            oMailList = new MailList();
                            oMailList.PROCESS_ID = iMailProcessId;
                            oMailList.mailHeader = new MailHeader { OBJECT_ID = new List<int> { iNCRId }, OPERATION_ID = 97, SUB_OPERATION_ID = 2, EXT_MAIL_TYPE = 1, CONTENT_TYPE = 1 };
                            oMailList.mailInternalUsers = new List<MailInternalUser>();
                            // USER_ID.Value is read for every added notification user, the same
                            // precondition the insert loop already relies on.
                            oMailList.mailInternalUsers.AddRange(lstNotifyUsersToAdd.Select(x => new MailInternalUser { USER_ID = x.USER_ID.Value, MAIL_MODE = 0 }));
                            sentMail = true;
                            oMailRequest.mailList.Add(oMailList);
                            iMailProcessId++;
                        }

                        // Mail is built only when at least one list got recipients. Sending runs
                        // on a background task with a copied baton, so the caller does not wait,
                        // and failures in sending are not reported back through this method's
                        // return value.
                        if (sentMail)
                        {
                            dsMailDetails = new DataSet();
                            // Mail is queued only when FrameMailStructure succeeds and yields at
                            // least one row. Otherwise nothing is sent and the method still
                            // returns Succeeded.
                            if (oMailThread.FrameMailStructure(oMailRequest, ref dsMailDetails) == CEnumerator.ReturnCode.Succeeded && dsMailDetails != null && dsMailDetails.Tables.Count > 0 && dsMailDetails.Tables[0].Rows.Count > 0)
                            {
                                var tools = new CUtility(ref moBaton);
                                // The mail worker gets its own copy of the baton, because the task
                                // can outlive this call and must not share moBaton's state.
                                CBaton oMailBaton = tools.CopyBaton(moBaton);
                                // oMailThread is rebound to an instance built on the copied baton.
                                // The task below uses this instance, not the one created at the
                                // start.
                                oMailThread = new CMail(ref oMailBaton);

                                // The lambda captures the local variables oMailThread and
                                // dsMailDetails themselves. Reassigning or clearing them after
                                // this point would change what the task sees, and the finally
                                // block leaves both untouched. The task is not awaited, so this
                                // method returns while sending may still be running.
                                Task.Factory.StartNew(() =>
                                {
                                    oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.Add
                                    , ref dsMailDetails, true, true);
                                });
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is turned into an error message on the baton and the method
                // returns Failed, unless success was already set. An exception raised during file
                // deletion or mail building therefore still returns Succeeded.
                lstMessages = new List<string>();
                // The exception text is the single substitution value for the EXCEPTION_OCCURED
                // message.
                lstMessages.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CONSTRUCTION_DEFECT_MANAGEMENT,
                    (int)CEnumerator.Messages.EXCEPTION_OCCURED, lstMessages, (int)CEnumerator.Utilities.Etc.Singular),
                    "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
            }
            finally
            {
                // The end-of-process diagnosis runs on every path, including early returns and
                // exceptions.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ProcessEnd);
                // Clearing these locals only drops references and does not affect et, which is
                // returned after the finally block.
                oDiag = null;
                oDBManager = null;
                lstSQL = null;
                oTools = null;
                lstMessages = null;
                lstParms = null;
                lstResUsers = null;
                lstResUsersToAdd = null;
                lstNotifyUsers = null;
                lstNotifyUsersToAdd = null;
                lstClosureUsers = null;
                lstClosureUsersToAdd = null;
                lstNCRImages = null;
                lstNCRImagesToAdd = null;
                lstNCRDocuments = null;
                lstNCRDocumentsToAdd = null;
                lstNCRFiles = null;
                lstNCRFilesToAdd = null;
                lstFilesRemove = null;
                dsFile = null;
                dr = null;
            }
            // Reached after a normal finish or a caught exception. It returns Succeeded only when
            // the success assignment ran before any exception.
            return et;
        }

        /// <summary>
        /// Returns true only when a link row exists between this record and the file in the given
        /// table. The returned FILE_ID must be positive and match the requested id. If no row is
        /// found, the value stays at -1 and the result is false.
        /// </summary>
        private bool IsFileLinkedToNCR(CDBManager oDBManager, string sTable, int iNCRId, int iFileId)
        {
            // The table name comes from the caller, so the same check serves both NCR_IMAGES and
            // NCR_FILES.
            DataSet dsLink = new DataSet();
            int iLinkedFileId = -1;
            CSQLManager.MakeParm(ref dsLink, "NCR_ID", CEnumerator.DBManager.DataTypes.INT, iNCRId.ToString(), CEnumerator.DBManager.DBOperators.IsEqualTo);
            CSQLManager.MakeParm(ref dsLink, "FILE_ID", CEnumerator.DBManager.DataTypes.INT, iFileId.ToString(), CEnumerator.DBManager.DBOperators.IsEqualTo);
            oDBManager.GetFieldValue<int>(sTable, "FILE_ID", ref iLinkedFileId, dsLink);
            // Example: requesting file 12 when a link row for 12 exists returns 12, so the result
            // is true. Without a link row the value stays -1, so the result is false.
            return iLinkedFileId > 0 && iLinkedFileId == iFileId;
        }
    }
}
