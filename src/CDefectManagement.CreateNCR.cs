/*
 * Creates a non-conformance report in one pass: it checks the input, picks a starting status, and
 * builds one insert statement for the header plus one for each linked user, image, file, document
 * and task. The whole list goes to the database manager in a single ExecuteSQL call. Uploaded
 * images and files are stored through CDocument first, so their file ids exist before the link
 * rows are built. After the rows are written, the method records workflow entries through
 * ProcessNCR, saves any custom properties and logs the creation. The new id from GetNextId is
 * shared by every statement and is written back into the caller's header, while the return code
 * and the messages on moBaton tell the caller the outcome.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract;
using Wrench_DataContract.CustomProperties;
using Wrench_DataContract.DefectManagement;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CDefectManagement
    {
        /// <summary>
        /// Creates a new NCR from the details given
        /// </summary>
        /// <param name="oNCRList">NCR Create data contract</param>
        /// <returns>Return code according to the code</returns>
        public CEnumerator.ReturnCode CreateNCR(NCRList oNCRList)
        {
            // Starts as failure so that every early return and the catch path report
            // TransactionFailed; only the end of the try block replaces it.
            CEnumerator.ReturnCode iRetCode = CEnumerator.ReturnCode.TransactionFailed;
            CDiagnostics objDiagnose = new CDiagnostics(ref moBaton);
            CDBManager objDBManager = null;
            List<string> oExceptions = null;
            List<string> sSQLArray = null;
            CTools objTools = null;
            // iNCRId stays -1 until GetNextId runs. iApplicationStatus is set below to either
            // PendingClosure or Initial and is reused later, both for the workflow entry and for
            // choosing the NCRReview result.
            int iNCRId = -1, iApplicationStatus = 0;
            DataSet dsParms = null;
            CDocument oDocumentBiz = null;
            // Reused by both the image loop and the file loop; each item resets it to -1 before it
            // is filled.
            int iImageId = -1;
            new CCustomProperties(ref moBaton);
            NCRProcessImage oNCRProcessImage;
            // Collects the stored image ids so they can be attached to the first workflow entry
            // after the insert; entries from nCRFiles are not added here.
            List<NCRProcessImage> oNCRProcessImageList = new List<NCRProcessImage>();
            try
            {
                // The matching Exit call sits in the finally block, so it runs on every return
                // path, including the early ones.
                objDiagnose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                objDBManager = new CDBManager(ref moBaton);

                objTools = new CTools(ref moBaton);
                new CMail(ref moBaton);

                // A null input adds module message 2 to moBaton and returns TransactionFailed
                // before any id is taken or any statement is built.
                if (oNCRList == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.TransactionFailed);
                    return iRetCode;
                }

                // Returns TransactionFailed without adding a message here, so any message the
                // caller sees must come from ValidateCreateNCR itself.
                if (ValidateCreateNCR(oNCRList) != CEnumerator.ReturnCode.SUCCESS)
                    return iRetCode;
                // Takes the shortcut status only when all of these hold: the approver is the
                // current user, a target date is set, and there is at least one resolve user and
                // at least one closure user. A null APPROVER never equals iUserId, so it falls to
                // Initial. The same test is repeated before the workflow calls, so a change to one
                // condition must be made to both.
                if (oNCRList.nCRHeader.APPROVER == moBaton.iUserId && oNCRList.nCRHeader.TARGET_DATE != null && oNCRList.nCRResolveUsers != null
                    && oNCRList.nCRResolveUsers.Count > 0 && oNCRList.nCRClosureUsers != null && oNCRList.nCRClosureUsers.Count > 0)
                    iApplicationStatus = (int)CEnumerator.NonConformance.NCRStatus.PendingClosure;
                else
                    iApplicationStatus = (int)CEnumerator.NonConformance.NCRStatus.Initial;
                // Holds every statement in build order; nothing reaches the database until
                // ExecuteSQL runs with the full list.
                sSQLArray = new List<string>();
                // The id is taken before any statement is built, so the header and every child row
                // below can reference the same NCR_ID.
                iNCRId = GetNextId(CEnumerator.DefectManagement.Identifiers.NCR);
                dsParms = new DataSet();
                // Each MakeParm adds one column value to dsParms, and GetSQL later turns the
                // collected set into the NCR_HDR statement.
                CSQLManager.MakeParm(ref dsParms, "NCR_ID", CEnumerator.DBManager.DataTypes.SQLNumber, iNCRId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                // ORDER_ID, ORIGIN_ID and NCR_TYPE_ID are read with .Value, so each must be set. A
                // null one throws InvalidOperationException, which the catch block turns into
                // message 1 before anything is written.
                CSQLManager.MakeParm(ref dsParms, "ORDER_ID", CEnumerator.DBManager.DataTypes.SQLNumber, oNCRList.nCRHeader.ORDER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref dsParms, "NCR_REF_NO", CEnumerator.DBManager.DataTypes.SQLVARCHAR, oNCRList.nCRHeader.NCR_REF_NO.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref dsParms, "NCR_DESCRIPTION", CEnumerator.DBManager.DataTypes.SQLVARCHAR, oNCRList.nCRHeader.NCR_DESCRIPTION.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref dsParms, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.SQLNumber, oNCRList.nCRHeader.ORIGIN_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref dsParms, "NCR_TYPE_ID", CEnumerator.DBManager.DataTypes.SQLNumber, oNCRList.nCRHeader.NCR_TYPE_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                // Optional columns are added only when they have a value or a non-empty string, so
                // unset fields are left out of the header statement entirely.
                if (oNCRList.nCRHeader.DEFECT_CATEGORY_ID.HasValue)
                    CSQLManager.MakeParm(ref dsParms, "DEFECT_CATEGORY_ID", CEnumerator.DBManager.DataTypes.SQLNumber, oNCRList.nCRHeader.DEFECT_CATEGORY_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                if (oNCRList.nCRHeader.ORD_AREA_ID.HasValue)
                    CSQLManager.MakeParm(ref dsParms, "ORD_AREA_ID", CEnumerator.DBManager.DataTypes.SQLNumber, oNCRList.nCRHeader.ORD_AREA_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                if (!string.IsNullOrEmpty(oNCRList.nCRHeader.NCR_LOCATION))
                    CSQLManager.MakeParm(ref dsParms, "NCR_LOCATION", CEnumerator.DBManager.DataTypes.SQLVARCHAR, oNCRList.nCRHeader.NCR_LOCATION.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                if (oNCRList.nCRHeader.NCR_PRIORITY.HasValue)
                    CSQLManager.MakeParm(ref dsParms, "NCR_PRIORITY", CEnumerator.DBManager.DataTypes.SQLNumber, oNCRList.nCRHeader.NCR_PRIORITY.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                if (oNCRList.nCRHeader.TARGET_DATE.HasValue)
                    CSQLManager.MakeParm(ref dsParms, "TARGET_DATE", CEnumerator.DBManager.DataTypes.SQLDateTime, oNCRList.nCRHeader.TARGET_DATE.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                if (!string.IsNullOrEmpty(oNCRList.nCRHeader.NCR_REMARKS))
                    CSQLManager.MakeParm(ref dsParms, "NCR_REMARKS", CEnumerator.DBManager.DataTypes.SQLVARCHAR, oNCRList.nCRHeader.NCR_REMARKS.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                if (oNCRList.nCRHeader.SEVERITY.HasValue)
                    CSQLManager.MakeParm(ref dsParms, "SEVERITY", CEnumerator.DBManager.DataTypes.SQLNumber, oNCRList.nCRHeader.SEVERITY.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                if (oNCRList.nCRHeader.APPROVER.HasValue)
                    CSQLManager.MakeParm(ref dsParms, "APPROVER", CEnumerator.DBManager.DataTypes.SQLNumber, oNCRList.nCRHeader.APPROVER.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                if (oNCRList.nCRHeader.SPECIALISATION_ID.HasValue)
                    CSQLManager.MakeParm(ref dsParms, "SPECIALISATION_ID", CEnumerator.DBManager.DataTypes.SQLNumber, oNCRList.nCRHeader.SPECIALISATION_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                if (oNCRList.nCRHeader.VENDOR_ID.HasValue)
                    CSQLManager.MakeParm(ref dsParms, "VENDOR_ID", CEnumerator.DBManager.DataTypes.SQLNumber, oNCRList.nCRHeader.VENDOR_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                // The status comes from the check above, not from the input, so the header is
                // stored as PendingClosure or Initial.
                CSQLManager.MakeParm(ref dsParms, "NCR_STATUS", CEnumerator.DBManager.DataTypes.SQLNumber, iApplicationStatus.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref dsParms, "CREATED_BY", CEnumerator.DBManager.DataTypes.SQLNumber, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                // A caller-supplied CREATED_ON is kept; otherwise the current date from objTools
                // is used. LAST_EDITED_ON below always takes the current date.
                if (oNCRList.nCRHeader.CREATED_ON != null)
                    CSQLManager.MakeParm(ref dsParms, "CREATED_ON", CEnumerator.DBManager.DataTypes.SQLDateTime, oNCRList.nCRHeader.CREATED_ON.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                else
                    CSQLManager.MakeParm(ref dsParms, "CREATED_ON", CEnumerator.DBManager.DataTypes.SQLDateTime, objTools.GetDate(), CEnumerator.DBManager.DBOperators.EqualTo);

                CSQLManager.MakeParm(ref dsParms, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.SQLNumber, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref dsParms, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.SQLDateTime, objTools.GetDate(), CEnumerator.DBManager.DBOperators.EqualTo);
                if (!string.IsNullOrEmpty(oNCRList.nCRHeader.PENALTY))
                    CSQLManager.MakeParm(ref dsParms, "PENALTY", CEnumerator.DBManager.DataTypes.SQLVARCHAR, oNCRList.nCRHeader.PENALTY.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                if (!string.IsNullOrEmpty(oNCRList.nCRHeader.ROOT_CAUSE))
                    CSQLManager.MakeParm(ref dsParms, "ROOT_CAUSE", CEnumerator.DBManager.DataTypes.SQLVARCHAR, oNCRList.nCRHeader.ROOT_CAUSE.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                if (oNCRList.nCRHeader.COMPLIANCE_DURATION != null)
                    CSQLManager.MakeParm(ref dsParms, "COMPLIANCE_DURATION", CEnumerator.DBManager.DataTypes.SQLDecimal, oNCRList.nCRHeader.COMPLIANCE_DURATION.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                if (oNCRList.nCRHeader.COMPLIANCE_DURATION_TYPE != null)
                    CSQLManager.MakeParm(ref dsParms, "COMPLIANCE_DURATION_TYPE", CEnumerator.DBManager.DataTypes.SQLNumber, oNCRList.nCRHeader.COMPLIANCE_DURATION_TYPE.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                if (oNCRList.nCRHeader.PARENT_TASK_ID.HasValue)
                    CSQLManager.MakeParm(ref dsParms, "PARENT_TASK_ID", CEnumerator.DBManager.DataTypes.SQLNumber, oNCRList.nCRHeader.PARENT_TASK_ID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                // This header statement is added unconditionally, so the list already holds at
                // least one entry before any child rows are added.
                sSQLArray.Add(CSQLManager.GetSQL("NCR_HDR", dsParms));

                // Adds one NCR_RESOLVE_USERS row per entry. USER_ID is read with .Value, so an
                // entry without a user id throws and the catch path returns failure.
                if (oNCRList.nCRResolveUsers != null && oNCRList.nCRResolveUsers.Count > 0)
                {
                    for (int i = 0; i < oNCRList.nCRResolveUsers.Count; i++)
                    {
                        // A fresh DataSet is needed for each row; reusing the previous one would
                        // carry over parameters from the last statement.
                        dsParms = new DataSet();
                        CSQLManager.MakeParm(ref dsParms, "NCR_ID", CEnumerator.DBManager.DataTypes.SQLNumber, iNCRId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref dsParms, "USER_ID", CEnumerator.DBManager.DataTypes.SQLNumber, oNCRList.nCRResolveUsers[i].USER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        sSQLArray.Add(CSQLManager.GetSQL("NCR_RESOLVE_USERS", dsParms));
                    }
                }

                // Notification users follow the same one-row-per-entry pattern but do not affect
                // the status check above.
                if (oNCRList.nCRNotificationUsers != null && oNCRList.nCRNotificationUsers.Count > 0)
                {
                    for (int i = 0; i < oNCRList.nCRNotificationUsers.Count; i++)
                    {
                        dsParms = new DataSet();
                        CSQLManager.MakeParm(ref dsParms, "NCR_ID", CEnumerator.DBManager.DataTypes.SQLNumber, iNCRId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref dsParms, "USER_ID", CEnumerator.DBManager.DataTypes.SQLNumber, oNCRList.nCRNotificationUsers[i].USER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        sSQLArray.Add(CSQLManager.GetSQL("NCR_NOTIFICATION_USERS", dsParms));
                    }
                }

                // Closure users are stored as NCR_CLOSURE_USERS rows; their count also decides the
                // PendingClosure shortcut above.
                if (oNCRList.nCRClosureUsers != null && oNCRList.nCRClosureUsers.Count > 0)
                {
                    for (int i = 0; i < oNCRList.nCRClosureUsers.Count; i++)
                    {
                        dsParms = new DataSet();
                        CSQLManager.MakeParm(ref dsParms, "NCR_ID", CEnumerator.DBManager.DataTypes.SQLNumber, iNCRId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref dsParms, "USER_ID", CEnumerator.DBManager.DataTypes.SQLNumber, oNCRList.nCRClosureUsers[i].USER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        sSQLArray.Add(CSQLManager.GetSQL("NCR_CLOSURE_USERS", dsParms));
                    }
                }

                // Each image either has a TEMP_FILE_URL and is stored through ManageFile, which
                // fills iImageId by ref, or it refers to an existing FILE_ID.
                if (oNCRList.nCRImages != null && oNCRList.nCRImages.Count > 0)
                {
                    oDocumentBiz = new CDocument(ref moBaton);
                    for (int i = 0; i < oNCRList.nCRImages.Count; i++)
                    {
                        // Reset for each image so that an id from the previous item can never be
                        // linked twice when this item yields no id.
                        iImageId = -1;

                        if (!string.IsNullOrEmpty(oNCRList.nCRImages[i].TEMP_FILE_URL))
                        {
                            // Images pass FILE_BASE64_STRING to ManageFile, unlike the file loop
                            // below. A storage failure returns TransactionFailed at once, before
                            // ExecuteSQL, so no NCR rows are written by this call; files already
                            // stored for earlier items are not removed here.
                            if (oDocumentBiz.ManageFile(CEnumerator.Document.DocumentType.NCR, oNCRList.nCRImages[i].ORIGINAL_FILE_NAME, oNCRList.nCRImages[i].TEMP_FILE_URL, "", 0, ref iImageId, "", -1, "", oNCRList.nCRImages[i].FILE_BASE64_STRING) != CEnumerator.ReturnCode.TransactionSucceeded)
                                return CEnumerator.ReturnCode.TransactionFailed;
                        }
                        else
                            int.TryParse(oNCRList.nCRImages[i].FILE_ID.ToString(), out iImageId);

                        // Only positive ids get a link row, which skips both the failed parse (0)
                        // and the unset value (-1).
                        if (iImageId > 0)
                        {
                            dsParms = new DataSet();
                            CSQLManager.MakeParm(ref dsParms, "NCR_ID", CEnumerator.DBManager.DataTypes.SQLNumber, iNCRId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                            CSQLManager.MakeParm(ref dsParms, "FILE_ID", CEnumerator.DBManager.DataTypes.SQLNumber, iImageId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                            // Every image from this list is linked with the Defect image category.
                            CSQLManager.MakeParm(ref dsParms, "IMAGE_TYPE", CEnumerator.DBManager.DataTypes.SQLNumber, ((int)CEnumerator.NonConformance.NCRImageCategory.Defect).ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                            sSQLArray.Add(CSQLManager.GetSQL("NCR_IMAGES", dsParms));

                            // Records the same file id for the workflow entries built later; the
                            // entry's OPERATION_ID is set to 17.
                            oNCRProcessImage = new NCRProcessImage();
                            oNCRProcessImage.OPERATION_ID = 17;
                            oNCRProcessImage.FILE_ID = iImageId;
                            oNCRProcessImageList.Add(oNCRProcessImage);
                        }
                    }
                }

                // Documents are linked by their existing IDOC_ID only; nothing is uploaded. Each
                // entry must have an IDOC_ID value.
                if (oNCRList.nCRDocuments != null && oNCRList.nCRDocuments.Count > 0)
                {
                    for (int i = 0; i < oNCRList.nCRDocuments.Count; i++)
                    {
                        dsParms = new DataSet();
                        CSQLManager.MakeParm(ref dsParms, "NCR_ID", CEnumerator.DBManager.DataTypes.SQLNumber, iNCRId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref dsParms, "IDOC_ID", CEnumerator.DBManager.DataTypes.SQLNumber, oNCRList.nCRDocuments[i].IDOC_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        sSQLArray.Add(CSQLManager.GetSQL("NCR_DOCS", dsParms));
                    }
                }

                // Same store-or-reuse rule as the image loop, but the rows go to NCR_FILES with no
                // image category and are not added to the workflow image list.
                if (oNCRList.nCRFiles != null && oNCRList.nCRFiles.Count > 0)
                {
                    oDocumentBiz = new CDocument(ref moBaton);
                    for (int i = 0; i < oNCRList.nCRFiles.Count; i++)
                    {
                        iImageId = -1;

                        if (!string.IsNullOrEmpty(oNCRList.nCRFiles[i].TEMP_FILE_URL))
                        {
                            // A failed store returns TransactionFailed before ExecuteSQL, so none
                            // of the NCR rows are written by this call.
                            if (oDocumentBiz.ManageFile(CEnumerator.Document.DocumentType.NCR, oNCRList.nCRFiles[i].ORIGINAL_FILE_NAME, oNCRList.nCRFiles[i].TEMP_FILE_URL, "", 0, ref iImageId) != CEnumerator.ReturnCode.TransactionSucceeded)
                                return CEnumerator.ReturnCode.TransactionFailed;
                        }
                        else
                            int.TryParse(oNCRList.nCRFiles[i].FILE_ID.ToString(), out iImageId);

                        if (iImageId > 0)
                        {
                            dsParms = new DataSet();
                            CSQLManager.MakeParm(ref dsParms, "NCR_ID", CEnumerator.DBManager.DataTypes.SQLNumber, iNCRId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                            CSQLManager.MakeParm(ref dsParms, "FILE_ID", CEnumerator.DBManager.DataTypes.SQLNumber, iImageId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                            sSQLArray.Add(CSQLManager.GetSQL("NCR_FILES", dsParms));
                        }
                    }
                }

                // Each task entry becomes one NCR_TASKS row keyed by the new NCR_ID; TASK_ID must
                // have a value.
                if (oNCRList.nCRTasks != null && oNCRList.nCRTasks.Count > 0)
                {
                    for (int i = 0; i < oNCRList.nCRTasks.Count; i++)
                    {
                        dsParms = new DataSet();
                        CSQLManager.MakeParm(ref dsParms, "NCR_ID", CEnumerator.DBManager.DataTypes.SQLNumber, iNCRId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref dsParms, "TASK_ID", CEnumerator.DBManager.DataTypes.SQLNumber, oNCRList.nCRTasks[i].TASK_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        sSQLArray.Add(CSQLManager.GetSQL("NCR_TASKS", dsParms));
                    }
                }

                // All statements collected above are passed together in this one call. A
                // TransactionFailed result returns failure before the id is written back or any
                // workflow entry is made.
                if (sSQLArray.Count > 0 && objDBManager.ExecuteSQL(sSQLArray) == CEnumerator.ReturnCode.TransactionFailed)
                    return iRetCode;

                // Writes the new id into the caller's header so the caller can read it afterwards;
                // the log call below also reads NCR_ID.Value from here.
                oNCRList.nCRHeader.NCR_ID = iNCRId;

                // Same test as the status choice above, so this branch runs exactly when the
                // header was stored as PendingClosure.
                if (oNCRList.nCRHeader.APPROVER == moBaton.iUserId && oNCRList.nCRHeader.TARGET_DATE != null && oNCRList.nCRResolveUsers != null
                    && oNCRList.nCRResolveUsers.Count > 0 && oNCRList.nCRClosureUsers != null && oNCRList.nCRClosureUsers.Count > 0)
                {
                    // The first entry records the Resolve step and carries the defect images;
                    // validation is skipped for both entries made in this branch.
                    NCRProcessLog oNCRProcessLog = new NCRProcessLog();
                    oNCRProcessLog.PROCESS_ID = (int)CEnumerator.WFAction.Create;
                    oNCRProcessLog.nCRProcessHeader = new NCRProcessHeader();
                    oNCRProcessLog.nCRProcessHeader.NCR_ID = iNCRId;
                    oNCRProcessLog.nCRProcessHeader.NCR_STATUS = (int)CEnumerator.NonConformance.NCRStatus.Resolve;
                    oNCRProcessLog.nCRProcessHeader.SKIP_VALIDATION = (int)CEnumerator.Utilities.ValidationType.Skip;

                    if (oNCRProcessImageList != null && oNCRProcessImageList.Count > 0)
                    {
                        oNCRProcessLog.nCRProcessImages = new List<NCRProcessImage>();
                        oNCRProcessLog.nCRProcessImages.AddRange(oNCRProcessImageList);
                    }

                    // ProcessNCR is called twice in order, Resolve and then PendingClosure, so the
                    // log shows the report passing through resolution before closure. The result
                    // of each call is not checked.
                    ProcessNCR(oNCRProcessLog);

                    // A new NCRProcessLog is built for the second entry, so the images are
                    // attached only to the Resolve entry.
                    oNCRProcessLog = new NCRProcessLog();
                    oNCRProcessLog.PROCESS_ID = (int)CEnumerator.WFAction.Create;
                    oNCRProcessLog.nCRProcessHeader = new NCRProcessHeader();
                    oNCRProcessLog.nCRProcessHeader.NCR_ID = iNCRId;
                    oNCRProcessLog.nCRProcessHeader.SKIP_VALIDATION = (int)CEnumerator.Utilities.ValidationType.Skip;
                    oNCRProcessLog.nCRProcessHeader.NCR_STATUS = (int)CEnumerator.NonConformance.NCRStatus.PendingClosure;

                    ProcessNCR(oNCRProcessLog);
                }
                else
                {
                    // This branch runs only when the shortcut test fails, so iApplicationStatus is
                    // Initial here and the single entry records that status along with any images.
                    NCRProcessLog oNCRProcessLog = new NCRProcessLog();
                    oNCRProcessLog.PROCESS_ID = (int)CEnumerator.WFAction.Create;
                    oNCRProcessLog.nCRProcessHeader = new NCRProcessHeader();
                    oNCRProcessLog.nCRProcessHeader.NCR_ID = iNCRId;
                    oNCRProcessLog.nCRProcessHeader.SKIP_VALIDATION = (int)CEnumerator.Utilities.ValidationType.Skip;
                    oNCRProcessLog.nCRProcessHeader.NCR_STATUS = iApplicationStatus;

                    if (oNCRProcessImageList != null && oNCRProcessImageList.Count > 0)
                    {
                        oNCRProcessLog.nCRProcessImages = new List<NCRProcessImage>();
                        oNCRProcessLog.nCRProcessImages.AddRange(oNCRProcessImageList);
                    }

                    ProcessNCR(oNCRProcessLog);
                }

                // Custom properties are saved only after the NCR rows and workflow entries exist,
                // because they are keyed by the new iNCRId as OBJECT_ID.
                if (oNCRList.customProperty != null && oNCRList.customProperty.Count > 0)
                {
                    CustomProperty oCustomProperty = new CustomProperty();
                    oCustomProperty.PROCESS_ID = oNCRList.PROCESS_ID;
                    oCustomProperty.CustomPropertyHeader = new CustomPropertyHeader();
                    oCustomProperty.CustomPropertyHeader.OBJECT_ID = iNCRId;
                    // OBJECT_TYPE is set only for the quality and safety NCR types; any other type
                    // leaves it at its default value.
                    if (oNCRList.nCRHeader.NCR_TYPE_ID == (int)CEnumerator.NonConformance.NCRType.NonConformanceQuality)
                        oCustomProperty.CustomPropertyHeader.OBJECT_TYPE = (int)CEnumerator.Utilities.WrenchObjectTypes.NCRQuality;
                    else if (oNCRList.nCRHeader.NCR_TYPE_ID == (int)CEnumerator.NonConformance.NCRType.NonConformanceSafety)
                        oCustomProperty.CustomPropertyHeader.OBJECT_TYPE = (int)CEnumerator.Utilities.WrenchObjectTypes.NCRSafety;

                    // A newly created report starts its custom properties at revision 0.
                    oCustomProperty.CustomPropertyHeader.INT_REV_NO = 0;
                    oCustomProperty.CustomPropertyDetails = oNCRList.customProperty;
                    CCustomProperties cCustomPropertyBiz = new CCustomProperties(ref moBaton);
                    // A failure here is reported through the messages added by SaveCustomProperties.
                    // The NCR and its workflow entries are already committed, so the method goes on.
                    cCustomPropertyBiz.SaveCustomProperties(oCustomProperty);
                }

                //Logging    
                if (oNCRList.nCRHeader.NCR_TYPE_ID == (int)CEnumerator.NonConformance.NCRType.NonConformanceQuality)
                    LogOperation(CEnumerator.DefectManagement.Operations.Create, "NonConformance Quality '" + oNCRList.nCRHeader.NCR_REF_NO + "' has been created.", oNCRList.nCRHeader.NCR_ID.Value, 71);
                else if (oNCRList.nCRHeader.NCR_TYPE_ID == (int)CEnumerator.NonConformance.NCRType.NonConformanceSafety)
                    LogOperation(CEnumerator.DefectManagement.Operations.Create, "NonConformance Safety '" + oNCRList.nCRHeader.NCR_REF_NO + "' has been created.", oNCRList.nCRHeader.NCR_ID.Value, 71);

                // Success is set only once every earlier step has completed. It may still be
                // replaced by NCRReview below.
                iRetCode = CEnumerator.ReturnCode.TransactionSucceeded;
                // An Initial report with no approver, or with the current user as approver,
                // returns NCRReview together with module message 116. For example, when the
                // creator is the approver but no closure users were given, the report stays
                // Initial and this code is returned.
                if (iApplicationStatus == (int)CEnumerator.NonConformance.NCRStatus.Initial)
                {
                    if (oNCRList.nCRHeader.APPROVER == null || oNCRList.nCRHeader.APPROVER == moBaton.iUserId)
                    {
                        iRetCode = CEnumerator.ReturnCode.NCRReview;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, 116), "", -1, -1, "");
                    }
                }
            }
            catch (Exception eX)
            {
                // Any exception becomes module message 1 carrying the exception text. The method
                // then returns TransactionFailed, even when ExecuteSQL has already written the
                // rows and the failure came later, for example in ProcessNCR.
                oExceptions = new List<string>();
                oExceptions.Add(eX.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, 1, oExceptions), "", -1, -1, "");
            }
            finally
            {
                // Runs on every exit, including the early returns, so the Exit diagnosis is always
                // paired with the Entry call at the start.
                objDiagnose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                objDiagnose = null;
                objDBManager = null;
                sSQLArray = null;
                objTools = null;
                oExceptions = null;
                oDocumentBiz = null;
                dsParms = null;
            }
            // Reached after the try or catch block completes; early returns inside the try block
            // leave without reaching here, but they still pass through the finally block.
            return iRetCode;
        }
    }
}
