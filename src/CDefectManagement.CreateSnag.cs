/*
 * Creates a snag from a Snaglist in one pass. It validates the input, chooses the starting status
 * and builds a list of insert statements, all keyed by one id from GetNextId: one for the header
 * and one for each resolve, notification and closure user, image, linked document, file and task.
 * Images and files that arrive as temporary uploads are stored through CDocument first, so their
 * new file ids can be linked. The statement list runs as one ExecuteSQL call, after which the new
 * id is written back to snagHeader.SNAG_ID and ProcessSnag records the status steps. Custom
 * properties are then saved against the same id, the operation is logged, and the method returns
 * Failure, Success or Save, with user messages added to moBaton.Messages.
 */
using PelvaNix;
using Wrench_DataContract.CustomProperties;
using Wrench_DataContract.DefectManagement;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using System.Net.Mail;
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using static Wrench_Shared.CEnumerator.Utilities;
using Wrench_FileManager;
using static Wrench_Shared.CEnumerator.Document;
using System.Data.OleDb;
using Wrench_Radar;
using Path = System.IO.Path;
using static Wrench_Shared.CEnumerator.Mail;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;

namespace PelvaNix
{
    public partial class CDefectManagement
    {
        #region Create Snag
        /// <summary>
        /// Method to create snag
        /// </summary>
        /// <param name="oSnagList"></param>
        /// <returns></returns>
        public ReturnCode CreateSnag(Snaglist oSnagList)
        {
            // Starts as Failure. Every early return and the catch block hand back this value
            // unchanged, so only reaching the assignment near the end reports anything else.
            ReturnCode liRetCode = ReturnCode.Failure;

            // Built before the try so the finally block can always write the exit trace. The
            // shared moBaton is passed by reference, as it is to CDBManager, CTools and CDocument
            // below.
            CDiagnostics moDiagnostics = new CDiagnostics(ref moBaton);

            CDBManager moDBManager = null;
            CTools moTools = null;

            List<string> lstSQLCollection = null;
            List<string> lstInsertErrorParams = null;
            int liId = -1;
            DataSet loRecordSet = null;
            int profileID = 0;
            CDocument loDocument = null;
            int liFileID = -1;

            CCustomProperties cCustomProperties = new CCustomProperties(ref moBaton);
            CustomProperty customProperty = null;

            // Collects the file ids of the images that get linked, so the later ProcessSnag call
            // can attach them to a status step.
            List<SnagProcessImage> lstSnagProcessImages = new List<SnagProcessImage>();

            try
            {

                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                moDBManager = new CDBManager(ref moBaton);
                moTools = new CTools(ref moBaton);
                CMail loMail = new CMail(ref moBaton);

                // A null list adds an input-missing message and returns Failure at once, since
                // every header read below would dereference it.
                if (oSnagList == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DM,CEnumerator.BEMessageCodes.Common.InputNotProvidedForCreateOperation,null),"");

                    return liRetCode;
                }

                // Any result other than Success ends the call with Failure before an id is taken
                // or anything is stored.
                if(ValidateCreateSnag(oSnagList) != ReturnCode.Success)
                {
                    return liRetCode;
                }

                // Created needs all four conditions: the approver is the current user, a target
                // date is set, and at least one resolve user and one closure user are given.
                // Example: approver 42, user 42, target date set, two resolve users and one
                // closure user gives Created. The same input with an empty closure list, or with
                // approver 43, gives Draft. The same test is repeated after the insert to choose
                // the process-log path, so the two must change together.
                if(oSnagList.snagHeader.APPROVER == moBaton.iUserId && oSnagList.snagHeader.TARGET_DATE != null && oSnagList.snagResolveUsers != null && oSnagList.snagResolveUsers.Count > 0 && oSnagList.snagClosureUsers != null && oSnagList.snagClosureUsers.Count > 0)
                {
                    // profileID holds the chosen status value. It is written to SNAG_STATUS and
                    // compared again at the end to pick the return code.
                    profileID = (int)CEnumerator.DefectManagement.SnagStatus.Created;
                }
                else
                {
                    profileID = (int)CEnumerator.DefectManagement.SnagStatus.Draft;
                }

                // Collects every statement. Apart from file uploads, nothing reaches the database
                // until the single ExecuteSQL call below.
                lstSQLCollection = new List<string>();

                // Get the next Id
                liId = GetNextId(CEnumerator.DefectManagement.Identifiers.Snag);

                // Insert Header
                // Script 1: Create SQL for inserting Header 
                loRecordSet = new DataSet();
                // Every statement in the batch reuses liId, so the header and child rows share one
                // snag id before anything is executed.
                CSQLManager.MakeParm(ref loRecordSet, "SNAG_ID", CEnumerator.DBManager.DataTypes.dtNumeric, liId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                // ORDER_ID here and ORIGIN_ID below are read through .Value with no null test. If
                // either has no value, the exception lands in the catch block and the call returns
                // Failure.
                CSQLManager.MakeParm(ref loRecordSet, "ORDER_ID", CEnumerator.DBManager.DataTypes.dtNumeric, oSnagList.snagHeader.ORDER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                // Optional columns get a parameter only when present. A null or empty string adds
                // no parameter for that column instead of a blank one.
                if (!string.IsNullOrEmpty(oSnagList.snagHeader.SNAG_REF_NO))
                {
                    CSQLManager.MakeParm(ref loRecordSet, "SNAG_REF_NO", CEnumerator.DBManager.DataTypes.dtString, oSnagList.snagHeader.SNAG_REF_NO.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (!string.IsNullOrEmpty(oSnagList.snagHeader.SNAG_DESCRIPTION))
                {
                    CSQLManager.MakeParm(ref loRecordSet, "SNAG_DESCRIPTION", CEnumerator.DBManager.DataTypes.dtString, oSnagList.snagHeader.SNAG_DESCRIPTION.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                CSQLManager.MakeParm(ref loRecordSet, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.dtNumeric, oSnagList.snagHeader.ORIGIN_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                if (oSnagList.snagHeader.DEFECT_CATEGORY_ID != null)
                {
                    CSQLManager.MakeParm(ref loRecordSet, "DEFECT_CATEGORY_ID", CEnumerator.DBManager.DataTypes.dtNumeric, oSnagList.snagHeader.DEFECT_CATEGORY_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (oSnagList.snagHeader.ORD_AREA_ID != null)
                {
                    CSQLManager.MakeParm(ref loRecordSet, "ORD_AREA_ID", CEnumerator.DBManager.DataTypes.dtNumeric, oSnagList.snagHeader.ORD_AREA_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (!string.IsNullOrEmpty(oSnagList.snagHeader.SNAG_LOCATION))
                {
                    CSQLManager.MakeParm(ref loRecordSet, "SNAG_LOCATION", CEnumerator.DBManager.DataTypes.dtString, oSnagList.snagHeader.SNAG_LOCATION.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (oSnagList.snagHeader.SNAG_PRIORITY != null)
                {
                    CSQLManager.MakeParm(ref loRecordSet, "SNAG_PRIORITY", CEnumerator.DBManager.DataTypes.dtNumeric, oSnagList.snagHeader.SNAG_PRIORITY.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                // The date goes to the SQL builder as text, tagged dtDate so it is handled as a
                // date.
                if (oSnagList.snagHeader.TARGET_DATE != null)
                {
                    CSQLManager.MakeParm(ref loRecordSet, "TARGET_DATE", CEnumerator.DBManager.DataTypes.dtDate, oSnagList.snagHeader.TARGET_DATE.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (!string.IsNullOrEmpty(oSnagList.snagHeader.SNAG_REMARKS))
                {
                    CSQLManager.MakeParm(ref loRecordSet, "SNAG_REMARKS", CEnumerator.DBManager.DataTypes.dtString, oSnagList.snagHeader.SNAG_REMARKS.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (oSnagList.snagHeader.SEVERITY != null)
                {
                    CSQLManager.MakeParm(ref loRecordSet, "SEVERITY", CEnumerator.DBManager.DataTypes.dtNumeric, oSnagList.snagHeader.SEVERITY.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (oSnagList.snagHeader.APPROVER != null)
                {
                    CSQLManager.MakeParm(ref loRecordSet, "APPROVER", CEnumerator.DBManager.DataTypes.dtNumeric, oSnagList.snagHeader.APPROVER.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (oSnagList.snagHeader.SPECIALISATION_ID != null)
                {
                    CSQLManager.MakeParm(ref loRecordSet, "SPECIALISATION_ID", CEnumerator.DBManager.DataTypes.dtNumeric, oSnagList.snagHeader.SPECIALISATION_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (oSnagList.snagHeader.VENDOR_ID != null)
                {
                    CSQLManager.MakeParm(ref loRecordSet, "VENDOR_ID", CEnumerator.DBManager.DataTypes.dtNumeric, oSnagList.snagHeader.VENDOR_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (oSnagList.snagHeader.BOQ_ITEM_ID != null)
                {
                    CSQLManager.MakeParm(ref loRecordSet, "BOQ_ITEM_ID", CEnumerator.DBManager.DataTypes.dtNumeric, oSnagList.snagHeader.BOQ_ITEM_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                // The status comes from the decision above, not from the input header, so a caller
                // cannot set it directly.
                CSQLManager.MakeParm(ref loRecordSet, "SNAG_STATUS", CEnumerator.DBManager.DataTypes.dtNumeric, profileID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                // Creator and last editor are both the signed-in user from moBaton, whatever the
                // header carries.
                CSQLManager.MakeParm(ref loRecordSet, "CREATED_BY", CEnumerator.DBManager.DataTypes.dtNumeric, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                // A caller-supplied CREATED_ON is kept. Otherwise today's date from CTools at day
                // accuracy is used, the same source as LAST_EDITED_ON.
                if (oSnagList.snagHeader.CREATED_ON != null)
                {
                    CSQLManager.MakeParm(ref loRecordSet, "CREATED_ON", CEnumerator.DBManager.DataTypes.dtDate, oSnagList.snagHeader.CREATED_ON.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                else
                {
                    CSQLManager.MakeParm(ref loRecordSet, "CREATED_ON", CEnumerator.DBManager.DataTypes.dtDate, moTools.GetDate(CEnumerator.TimeAccuracy.Day, false), CEnumerator.DBManager.DBOperators.Equals);
                }
                CSQLManager.MakeParm(ref loRecordSet, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.dtNumeric, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref loRecordSet, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.dtDate, moTools.GetDate(CEnumerator.TimeAccuracy.Day, false), CEnumerator.DBManager.DBOperators.Equals);

               if(!string.IsNullOrEmpty(oSnagList.snagHeader.PENALTY))
                {
                    CSQLManager.MakeParm(ref loRecordSet, "PENALTY", CEnumerator.DBManager.DataTypes.dtString, oSnagList.snagHeader.PENALTY.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (!string.IsNullOrEmpty(oSnagList.snagHeader.ROOT_CAUSE))
                {
                    CSQLManager.MakeParm(ref loRecordSet, "ROOT_CAUSE", CEnumerator.DBManager.DataTypes.dtString, oSnagList.snagHeader.ROOT_CAUSE.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }

                // These last three fields call ToString on the value itself rather than on .Value.
                // The surrounding null checks mean a value is present whenever this runs.
                if (oSnagList.snagHeader.COMPLIANCE_DURATION != null)
                {
                    CSQLManager.MakeParm(ref loRecordSet, "COMPLIANCE_DURATION", CEnumerator.DBManager.DataTypes.dtDouble, oSnagList.snagHeader.COMPLIANCE_DURATION.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }

                if (oSnagList.snagHeader.COMPLIANCE_DURATION_TYPE != null)
                {
                    CSQLManager.MakeParm(ref loRecordSet, "COMPLIANCE_DURATION_TYPE", CEnumerator.DBManager.DataTypes.dtNumeric, oSnagList.snagHeader.COMPLIANCE_DURATION_TYPE.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (oSnagList.snagHeader.PARENT_TASK_ID != null)
                {
                    CSQLManager.MakeParm(ref loRecordSet, "PARENT_TASK_ID", CEnumerator.DBManager.DataTypes.dtNumeric, oSnagList.snagHeader.PARENT_TASK_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }

                // The header statement enters the list first, ahead of every child statement built
                // below.
                lstSQLCollection.Add(CSQLManager.GetSQL(CEnumerator.DefectManagement.Queries.InsertSnagHeader, loRecordSet));

                // Insert resolve users 
                if (oSnagList.snagResolveUsers != null && oSnagList.snagResolveUsers.Count > 0)
                {
                    // One statement per resolve user. USER_ID.Value is read directly, so an entry
                    // without a user id throws and the whole call fails before any statement is
                    // executed.
                    for (int i = 0; i < oSnagList.snagResolveUsers.Count; i++)
                    {
                        // Script 2: Create SQL for Insert Resolve users
                        loRecordSet = new DataSet();
                        CSQLManager.MakeParm(ref loRecordSet, "SNAG_ID", CEnumerator.DBManager.DataTypes.dtNumeric, liId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref loRecordSet, "USER_ID", CEnumerator.DBManager.DataTypes.dtNumeric, oSnagList.snagResolveUsers[i].USER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        lstSQLCollection.Add(CSQLManager.GetSQL(CEnumerator.DefectManagement.Queries.InsertSnagResolveUsers, loRecordSet));
                    }
                }

                // Insert notification users 
                if (oSnagList.snagNotificationUsers != null && oSnagList.snagNotificationUsers.Count > 0)
                {
                    // Notification users are optional and play no part in the status choice. Each
                    // becomes its own insert with the snag id.
                    for (int i = 0; i < oSnagList.snagNotificationUsers.Count; i++)
                    {
                        // Script 2: Create SQL for Insert Notification users
                        loRecordSet = new DataSet();
                        CSQLManager.MakeParm(ref loRecordSet, "SNAG_ID", CEnumerator.DBManager.DataTypes.dtNumeric, liId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref loRecordSet, "USER_ID", CEnumerator.DBManager.DataTypes.dtNumeric, oSnagList.snagNotificationUsers[i].USER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        lstSQLCollection.Add(CSQLManager.GetSQL(CEnumerator.DefectManagement.Queries.InsertSnagNotificationUsers, loRecordSet));
                    }
                }

                // Insert closure users 
                if (oSnagList.snagClosureUsers != null && oSnagList.snagClosureUsers.Count > 0)
                {
                    // Closure users follow the same pattern. A non-empty list is one of the
                    // conditions for starting in Created.
                    for (int i = 0; i < oSnagList.snagClosureUsers.Count; i++)
                    {
                        // Script 2: Create SQL for Insert Closure users
                        loRecordSet = new DataSet();
                        CSQLManager.MakeParm(ref loRecordSet, "SNAG_ID", CEnumerator.DBManager.DataTypes.dtNumeric, liId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref loRecordSet, "USER_ID", CEnumerator.DBManager.DataTypes.dtNumeric, oSnagList.snagClosureUsers[i].USER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        lstSQLCollection.Add(CSQLManager.GetSQL(CEnumerator.DefectManagement.Queries.InsertSnagClosureUsers, loRecordSet));
                    }
                }

                // Insert images for the task
                if (oSnagList.snagImages != null && oSnagList.snagImages.Count > 0)
                {
                    // A single CDocument serves every image in this loop.
                    loDocument = new CDocument(ref moBaton);

                    for (int i = 0; i < oSnagList.snagImages.Count; i++)
                    {
                        // Insert documents to Bank
                        liFileID = -1;
                        // An entry with a temporary URL is a new upload. ManageFile stores it,
                        // together with its base64 content, under the defect-image document type
                        // and returns the new id through liFileID. If storing fails the call
                        // returns Failure at once; no snag rows exist yet, because the statement
                        // list runs only later.
                        if (!string.IsNullOrEmpty(oSnagList.snagImages[i].TEMP_FILE_URL))
                        {
                            if (loDocument.ManageFile(DocumentType.DefectImageDocuments, oSnagList.snagImages[i].ORIGINAL_FILE_NAME, oSnagList.snagImages[i].TEMP_FILE_URL, "", 0, ref liFileID, "", -1, "", oSnagList.snagImages[i].FILE_BASE64_STRING) != ReturnCode.Success)
                            {
                                return liRetCode;
                            }
                        }
                        else
                        {
                            // An entry without a temporary URL refers to a stored file. If FILE_ID
                            // does not parse as an integer, TryParse sets liFileID to 0 and the
                            // check below skips the entry.
                            int.TryParse(oSnagList.snagImages[i].FILE_ID.ToString(), out liFileID);
                        }

                        // Script 2: Create SQL for inserting images for a snag
                        if (liFileID > 0)
                        {
                            // Only positive file ids are linked. Each linked image is tagged with
                            // the original image type.
                            loRecordSet = new DataSet();
                            CSQLManager.MakeParm(ref loRecordSet, "SNAG_ID", CEnumerator.DBManager.DataTypes.dtNumeric, liId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref loRecordSet, "FILE_ID", CEnumerator.DBManager.DataTypes.dtNumeric, liFileID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref loRecordSet, "IMAGE_TYPE", CEnumerator.DBManager.DataTypes.dtNumeric, ((Int32)CEnumerator.DefectManagement.ImageType.Original).ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            lstSQLCollection.Add(CSQLManager.GetSQL(CEnumerator.DefectManagement.Queries.InsertSnagImages, loRecordSet));


                            // Example: two uploads stored as 501 and 502 give two image inserts
                            // and two entries here, both marked with the snag-creation operation.
                            lstSnagProcessImages.Add(new SnagProcessImage()
                            {
                                OPERATION_ID = (int)CEnumerator.DefectManagement.ImageOperation.Snag_Creation,
                                FILE_ID = liFileID
                            });
                        }
                    }
                }

                // Insert documents for the task
                if (oSnagList.snagDocuments != null && oSnagList.snagDocuments.Count > 0)
                {
                    // Linked documents are existing records referenced by IDOC_ID. Nothing is
                    // uploaded, only one link row per entry.
                    for (int i = 0; i < oSnagList.snagDocuments.Count; i++)
                    {
                        // Script 3:  Create SQL for inserting documents for a snag
                        loRecordSet = new DataSet();
                        CSQLManager.MakeParm(ref loRecordSet, "SNAG_ID", CEnumerator.DBManager.DataTypes.dtNumeric, liId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref loRecordSet, "IDOC_ID", CEnumerator.DBManager.DataTypes.dtNumeric, oSnagList.snagDocuments[i].IDOC_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        lstSQLCollection.Add(CSQLManager.GetSQL(CEnumerator.DefectManagement.Queries.InsertSnagDocuments, loRecordSet));
                    }
                }

                // Insert files for the task
                if (oSnagList.snagFiles != null && oSnagList.snagFiles.Count > 0)
                {
                    // Files take the same path as images, but ManageFile gets no base64 argument.
                    // Like images they use the defect-image document type, but they are not added
                    // to the process images.
                    loDocument = new CDocument(ref moBaton);

                    for (int i = 0; i < oSnagList.snagFiles.Count; i++)
                    {
                        // Insert documents to Bank
                        liFileID = -1;
                        if (!string.IsNullOrEmpty(oSnagList.snagFiles[i].TEMP_FILE_URL))
                        {
                            if (loDocument.ManageFile(DocumentType.DefectImageDocuments, oSnagList.snagFiles[i].ORIGINAL_FILE_NAME, oSnagList.snagFiles[i].TEMP_FILE_URL, "", 0, ref liFileID) != ReturnCode.Success)
                            {
                                return liRetCode;
                            }
                        }
                        else
                        {
                            // As with images, a FILE_ID that does not parse yields 0 and no row.
                            int.TryParse(oSnagList.snagFiles[i].FILE_ID.ToString(), out liFileID);
                        }

                        // Script 4: Create SQL for inserting file for a task
                        if (liFileID > 0)
                        {
                            loRecordSet = new DataSet();
                            CSQLManager.MakeParm(ref loRecordSet, "SNAG_ID", CEnumerator.DBManager.DataTypes.dtNumeric, liId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref loRecordSet, "FILE_ID", CEnumerator.DBManager.DataTypes.dtNumeric, liFileID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            lstSQLCollection.Add(CSQLManager.GetSQL(CEnumerator.DefectManagement.Queries.InsertSnagFiles, loRecordSet));
                        }
                    }
                }

                // Insert other tasks for the snag
                if (oSnagList.snagTasks != null && oSnagList.snagTasks.Count > 0)
                {
                    // Each related task becomes a link row. TASK_ID.Value must be present, or the
                    // call ends in the catch block.
                    for (int i = 0; i < oSnagList.snagTasks.Count; i++)
                    {
                        // Script 5: Create SQL for inserting tasks for the snag
                        loRecordSet = new DataSet();
                        CSQLManager.MakeParm(ref loRecordSet, "SNAG_ID", CEnumerator.DBManager.DataTypes.dtNumeric, liId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref loRecordSet, "TASK_ID", CEnumerator.DBManager.DataTypes.dtNumeric, oSnagList.snagTasks[i].TASK_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                        lstSQLCollection.Add(CSQLManager.GetSQL(CEnumerator.DefectManagement.Queries.InsertSnagTasks, loRecordSet));
                    }
                }

                //// SQL execution
                if (lstSQLCollection.Count > 0)
                {
                    // All inserts run in one ExecuteSQL call. Only a Failure result stops here,
                    // and it returns before the id is written back or any status step is logged.
                    if (moDBManager.ExecuteSQL(lstSQLCollection) == ReturnCode.Failure)
                    {
                        return liRetCode;
                    }
                }

                // Update the snag id back in the object
                oSnagList.snagHeader.SNAG_ID = liId;

                // Change to created
                if(oSnagList.snagHeader.APPROVER == moBaton.iUserId && oSnagList.snagHeader.TARGET_DATE != null && oSnagList.snagResolveUsers != null && oSnagList.snagResolveUsers.Count > 0 && oSnagList.snagClosureUsers != null && oSnagList.snagClosureUsers.Count > 0)
                {
                    // On the Created path ProcessSnag runs twice, each time with SKIP_VALIDATION
                    // set to Yes. The first step records Draft and carries the uploaded images;
                    // the second records Created without images, so the history shows the snag
                    // passing through Draft. The method carries on whatever ProcessSnag returns.
                    SnagProcessLog snagProcessLog = new SnagProcessLog();
                    snagProcessLog.PROCESS_ID = (int)CEnumerator.DefectManagement.Operations.Modify;

                    snagProcessLog.snagProcessHeader = new SnagProcessHeader();
                    snagProcessLog.snagProcessHeader.SNAG_ID = liId;
                    // The first step uses Draft even though the header row was inserted as
                    // Created.
                    snagProcessLog.snagProcessHeader.SNAG_STATUS = (int)CEnumerator.DefectManagement.SnagStatus.Draft;
                    snagProcessLog.snagProcessHeader.SKIP_VALIDATION = (int)CEnumerator.DefectManagement.YesNo.Yes;

                    if (lstSnagProcessImages != null && lstSnagProcessImages.Count > 0)
                    {
                        snagProcessLog.snagProcessImages = new List<SnagProcessImage>();
                        snagProcessLog.snagProcessImages.AddRange(lstSnagProcessImages);
                    }

                    ProcessSnag(snagProcessLog);

                    // A fresh log object, so the second step does not carry the images list.
                    snagProcessLog = new SnagProcessLog();
                    snagProcessLog.PROCESS_ID = (int)CEnumerator.DefectManagement.Operations.Modify;

                    snagProcessLog.snagProcessHeader = new SnagProcessHeader();
                    snagProcessLog.snagProcessHeader.SNAG_ID = liId;
                    snagProcessLog.snagProcessHeader.SKIP_VALIDATION = (int)CEnumerator.DefectManagement.YesNo.Yes;
                    snagProcessLog.snagProcessHeader.SNAG_STATUS = (int)CEnumerator.DefectManagement.SnagStatus.Created;
                    ProcessSnag(snagProcessLog);
                }
                else
                {
                    // Draft path: a single process step with the stored status, which is Draft
                    // here because this branch mirrors the earlier else, plus any linked images.
                    SnagProcessLog snagProcessLog = new SnagProcessLog();
                    snagProcessLog.PROCESS_ID = (int)CEnumerator.DefectManagement.Operations.Modify;

                    snagProcessLog.snagProcessHeader = new SnagProcessHeader();
                    snagProcessLog.snagProcessHeader.SNAG_ID = liId;
                    snagProcessLog.snagProcessHeader.SKIP_VALIDATION = (int)CEnumerator.DefectManagement.YesNo.Yes;
                    snagProcessLog.snagProcessHeader.SNAG_STATUS = profileID;
                    if (lstSnagProcessImages != null && lstSnagProcessImages.Count > 0)
                    {
                        snagProcessLog.snagProcessImages = new List<SnagProcessImage>();
                        snagProcessLog.snagProcessImages.AddRange(lstSnagProcessImages);
                    }

                    ProcessSnag(snagProcessLog);
                }



                // Call custom property creation
                if (oSnagList.customProperty != null && oSnagList.customProperty.Count > 0)
                {
                    // Custom properties are saved only when the input carries some. They are keyed
                    // to the new snag id, with the snag object type and revision 0, and PROCESS_ID
                    // is taken from the input list.
                    customProperty = new CustomProperty();
                    customProperty.PROCESS_ID = oSnagList.PROCESS_ID;
                    customProperty.CustomPropertyHeader = new CustomPropertyHeader();
                    customProperty.CustomPropertyHeader.OBJECT_ID = liId;
                    customProperty.CustomPropertyHeader.OBJECT_TYPE = (int)CEnumerator.Utilities.CustomPropertyType.Snag;
                    customProperty.CustomPropertyHeader.INT_REV_NO = 0;
                    customProperty.CustomPropertyDetails = new List<CustomPropertyDetails>();
                    // The caller's detail list is passed on as is, so SaveCustomProperties works
                    // on the same objects.
                    customProperty.CustomPropertyDetails = oSnagList.customProperty;
                    // A failure here returns Failure even though the snag rows and process steps
                    // are already stored.
                    if (cCustomProperties.SaveCustomProperties(customProperty) != ReturnCode.Success)
                    {
                        return liRetCode;
                    }
                }

                // The log text uses SNAG_REF_NO as given, so a null reference number shows as
                // empty quotes. The int cast on SNAG_ID holds because it was set to liId after
                // execution.
                LogOperation(CEnumerator.DefectManagement.Operations.CreateSnag, "Snag '" + oSnagList.snagHeader.SNAG_REF_NO + "' has been created.", (int)oSnagList.snagHeader.SNAG_ID, (int)CEnumerator.Utilities.CustomPropertyType.Snag);

                // Success is set only once every step above has passed.
                liRetCode = ReturnCode.Success;

                // A Draft snag returns Save instead, with a created-but-not-saved message, when no
                // approver is given or the approver is the current user. Example: no approver
                // gives Save; approver 42 equal to user 42 but no target date gives Draft and
                // Save; approver 43 with user 42 gives Draft but Success. Created snags always
                // return Success.
                if (profileID == (int)CEnumerator.DefectManagement.SnagStatus.Draft && (!oSnagList.snagHeader.APPROVER.HasValue || oSnagList.snagHeader.APPROVER.Value == moBaton.iUserId)) 
                {
                    liRetCode = ReturnCode.Save;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DM, CEnumerator.BEMessageCodes.DM.SnagCreatedButNotSaved, null),"");
                }
            }
            catch (Exception ex)
            {
                // Any exception in the try lands here, including a .Value read on a missing value
                // or a throw from a helper. Its message becomes the single parameter of the error
                // text, and liRetCode is returned as it stood, which is Failure for anything
                // thrown before the end.
                lstInsertErrorParams = new List<string>();
                lstInsertErrorParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DM, CEnumerator.BEMessageCodes.DM.ErrorOccurredInCreateSnagMethod, lstInsertErrorParams),"");
            }
            finally
            {
                // The finally block runs on every path, including the early returns, so the exit
                // trace always pairs with the entry trace. The nulling of locals after it only
                // drops references.
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                moDiagnostics = null;
                moDBManager = null;
                lstSQLCollection = null;
                moTools = null;
                lstInsertErrorParams = null;
                loDocument = null;
                loRecordSet = null;
            }
            return liRetCode;
        }
        #endregion
    }
}
