/*
 * Applies an edit to an existing change request. After validation and a read of the stored record,
 * it walks the header, the CR attachments, the custom properties and every object with its
 * requests, request attachments, comments and resources. Each item's OPERATION_ID becomes SQL text
 * appended to oArgs, and one ExecuteSQL call runs that list at the end. IDs for new rows come from
 * GetNextId while the list is built, so children queued later can point at parents queued earlier.
 * Custom properties, file clones and uploads go through their own calls as they are reached.
 * moBaton supplies the user, time zone and message list throughout.
 */
using System;
using System.Data;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Exchange.WebServices.Data;
using Wrench_FileManager;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.ChangeProposal;
using static Wrench_Shared.CEnumerator.Document;
using Wrench_DataContract.ChangeManagement;
namespace PelvaNix
{
    public partial class CChangeManagement
    {
        #region UpdateChangeRequests
        /// <summary>
        /// Returns Successful, Failed or MailFailed. MailFailed is returned only when the SQL batch
        /// ran but the notification after it could not be sent. The caller's CR object is changed
        /// in one case: a request attachment copied from a drawing has its OBJECT_TYPE rewritten to
        /// DRAWINGFILEWL. A return from inside the try block has its value fixed before the finally
        /// block runs, so the finally block can only change the result of the normal path that ends
        /// at the last return.
        /// </summary>
        public CEnumerator.ReturnCode UpdateCR(CR oChangeRequest)
        {
            // The diagnostics object logs once on entry and runs a leak check in the finally
            // block, so it must exist before the try block starts.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CCustomProperties oCustProp = null;
            CDocument oDocument = null;
            CTools oTools = null;
            // Starts as Failed, so every early return and every exception leaves it Failed; only
            // the assignment after the batch and mail steps sets Successful.
            CEnumerator.ReturnCode nReturnCode = CEnumerator.ReturnCode.Failed;
            // Holds the operation code of the current attachment or comment, kept apart from
            // nOperationId because nOperationId is also the bound of the loop over those items.
            int nTrnCode = -1;
            CEnumerator.Objects iObjType = default(CEnumerator.Objects);
            CEnumerator.Document.DocumentType docType = CEnumerator.Document.DocumentType.Invalid;

            DataSet oDS = null;
            DataSet oDsObjCrProp = null;
            DataSet oDsFile = null;
            DataSet oDsMail = null;
            DataSet moDataSETTemp = null;
            List<string> oArgs = null;
            List<string> oParams = null;
            List<string> oErrParam = null;
            // Collects the CR_OBJ_ID of each deleted object; the collected IDs become the IN list
            // that limits the resource-deleted mail to those objects.
            List<int> reqIDList = new List<int>();

            int nCRId = -1;
            int nCrObjectId = -1;
            int nCrAssetId = -1;
            int nAssetRev = -1;
            int nAssetDocId = -1;
            // Reused for several jobs: the operation code of an object, request or resource, and
            // also the loop bound for CR attachments, custom properties, request attachments and
            // comments. Any value read from it must be taken right after it is set, before the
            // next reuse overwrites it.
            int nOperationId = -1;
            int nRequestId = 0;
            // Holds the CR attachment count and, later, the DOC_TYPE of a drawing that is being
            // cloned; the two uses do not overlap.
            int nAttachCnt = 0;
            int nAttachObjId = 0;
            int nCommentCnt = 0;
            int lResourceCnt = 0;
            int nPropertyCnt = 0;
            int nObjectCount = 0;
            int nRequestAttchCnt = 0;
            int nObjResCount = 0;
            int nOldCr = -1;
            // Despite its name, this holds the OBJECT_TYPE of the current CR object; it feeds the
            // object lookup, the insert, the delete and iObjType.
            int iCrStatusInNumber = -1;
            // Only the finally block reads this flag; it commits or rolls back only when the flag
            // is true.
            bool bIsTrnNtStart = false;
            // Becomes true as soon as any object is deleted. It turns on both SendMail calls, the
            // one that runs before the batch and the one after it.
            bool bIncludeAssetCrIds = false;
            // Records a failed notification after the batch so that a Successful result can be
            // turned into MailFailed after the finally block.
            bool emailNot = false;
            string mailCrIdsWhereClause = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ToLog);
                // A null request adds a NOT_SET message and stops before any database access.
                if (oChangeRequest == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(
                                                                CEnumerator.Modules.CHANGE_MANAGEMENT,
                                                                (int)CEnumerator.StandardMessages.NOT_SET,
                                                                null,
                                                                1
                                                                ),
                                         string.Empty,
                                         -1,
                                         -1,
                                         string.Empty,
                                         1
                                         );

                    return CEnumerator.ReturnCode.Failed;
                }

                // Only a Failed result from validation stops the update; any other return value
                // lets it continue.
                if (ValidateUpdateCR(oChangeRequest) == CEnumerator.ReturnCode.Failed) { return CEnumerator.ReturnCode.Failed; }

                // Collects every statement in the order it is built; nothing in it touches the
                // database until the single ExecuteSQL call near the end.
                oArgs = new List<string>();
                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);

                nCRId = (int)oChangeRequest.cRHeader.CR_ID;

                // An ID below 1 returns Failed without adding a message. This method never creates
                // a CR header; it only changes one that already exists.
                if (nCRId < 1)  // Add
                {
                    return CEnumerator.ReturnCode.Failed;
                }
                else  //Update
                {
                    oParams = new List<string>(); oParams.Add(nCRId.ToString());
                    // Reads the stored CR by its ID. This is both an existence check and the
                    // source of the current STATUS that decides whether the category may change.
                    oDsFile = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CHANGE_MANAGEMENT, (int)CEnumerator.ChangeManagement.GetCR, oParams), false);

                    // A null result, an empty DataSet or no row all mean the CR cannot be found;
                    // the method adds a message and returns before any statement is queued.
                    if (oDsFile == null || oDsFile.Tables.Count == 0 || oDsFile.Tables[0].Rows.Count == 0)
                    {
                        moBaton.Messages.Add(
                                            CMsgManager.GetMessage(CEnumerator.Modules.CHANGE_MANAGEMENT,
                                                                   (int)CEnumerator.CMManager.SUCCESSFUL_UPDATE_CR,
                                                                   null
                                                                   ),
                                            string.Empty,
                                            -1,
                                            -1,
                                            string.Empty,
                                            1
                                            );
                        return CEnumerator.ReturnCode.Failed;
                    }
                    // If STATUS does not parse as an integer, int.TryParse sets nOldCr to 0. A
                    // DBNull status gives an empty string and so also gives 0, which allows the
                    // category change below. For example, STATUS "3" gives 3 and blocks the
                    // category change.
                    int.TryParse(oDsFile.Tables[0].Rows[0]["STATUS"].ToString(), out nOldCr);


                    // A fresh DataSet is used for each statement so that parameters from one
                    // statement never leak into the next.
                    oDS = new DataSet();

                    #region prepare Header

                    // CR_CATEGORY is written only while the stored status is 0; at any other
                    // status a category in the input is ignored without a message.
                    if (oChangeRequest.cRHeader.CR_CATEGORY != null && nOldCr == 0)
                    {
                        CSQLManager.MakeParm(ref oDS, "CR_CATEGORY",
                                                            CEnumerator.DBManager.DataTypes.NUMERIC,
                                                            ((int)oChangeRequest.cRHeader.CR_CATEGORY).ToString(),
                                                            CEnumerator.DBManager.DBOperators.Along
                                                            );
                    }
                    // Each optional header field adds a SET item only when it is not null, so a
                    // null field leaves its stored column as it is.
                    if (oChangeRequest.cRHeader.REMARKS != null)
                    {
                        CSQLManager.MakeParm(ref oDS, "REMARKS",
                                                      CEnumerator.DBManager.DataTypes.STRING,
                                                      oChangeRequest.cRHeader.REMARKS,
                                                      CEnumerator.DBManager.DBOperators.Along
                                                      );
                    }
                    if (oChangeRequest.cRHeader.EXPECTED_COMP_DATE != null)
                    {
                        CSQLManager.MakeParm(ref oDS, "EXPECTED_COMP_DATE",
                                                      CEnumerator.DBManager.DataTypes.DATE,
                                                      oChangeRequest.cRHeader.EXPECTED_COMP_DATE.ToString(),
                                                      CEnumerator.DBManager.DBOperators.Along
                                                      );
                    }
                    if (oChangeRequest.cRHeader.ORDER_ID != null)
                    {
                        CSQLManager.MakeParm(ref oDS, "ORDER_ID",
                                                      CEnumerator.DBManager.DataTypes.NUMERIC,
                                                      oChangeRequest.cRHeader.ORDER_ID.ToString(),
                                                      CEnumerator.DBManager.DBOperators.Along
                                                      );
                    }

                    // The edit stamp and the editing user are always added, so the SET clause for
                    // the header is never empty, even when every optional field is null.
                    CSQLManager.MakeParm(ref oDS, "LAST_EDITED_ON",
                                                  CEnumerator.DBManager.DataTypes.DATE,
                                                  oTools.GetDate(CEnumerator.TimeAccuracy.Seconds,
                                                  false,
                                                  CEnumerator.Utilities.CustomDateFormat.TimeZoneBased
                                                  ),
                                                  CEnumerator.DBManager.DBOperators.Along
                                                  );

                    CSQLManager.MakeParm(ref oDS, "LAST_EDITED_BY",
                                                  CEnumerator.DBManager.DataTypes.NUMERIC,
                                                  moBaton.iUserId.ToString(),
                                                  CEnumerator.DBManager.DBOperators.Along
                                                  );
                    // GetSetStatement turns the collected parameters into SET text using the
                    // client's time zone for the dates. The UpdateChangeRequest template then
                    // takes that SET text first and the CR ID second.
                    string strSql = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDS);
                    oParams = new List<string>();
                    oParams.Add(strSql);
                    oParams.Add(nCRId.ToString());

                    oArgs.Add(CSQLManager.GetSQL(CEnumerator.Modules.CHANGE_MANAGEMENT, (int)CEnumerator.ChangeManagement.UpdateChangeRequest, oParams));

                    #endregion prepare Header

                    #region prepare Attachment


                    // CR-level attachments know only two codes: 0 inserts and 2 deletes. Any other
                    // code queues nothing. An OPERATION_ID whose text does not parse gives
                    // nTrnCode 0, which is the insert path.
                    if (oChangeRequest.cRAttachments != null && oChangeRequest.cRAttachments.Count > 0)
                    {
                        nAttachCnt = (int)oChangeRequest.cRAttachments.Count;
                        // This copies the attachment count into nOperationId by way of a string,
                        // and nOperationId then serves as the loop bound.
                        int.TryParse(nAttachCnt.ToString(), out nOperationId);
                        for (int j = 0; j < nOperationId; j++)
                        {
                            int.TryParse(oChangeRequest.cRAttachments[j].OPERATION_ID.ToString(), out nTrnCode);
                            if (nTrnCode == 0)  //insert
                            {
                                // The new attachment row links the given object to this CR and
                                // records the current user and time as the attacher.
                                oDS = new DataSet();

                                CSQLManager.MakeParm(ref oDS, "CR_ID",
                                                                CEnumerator.DBManager.DataTypes.NUMERIC,
                                                                nCRId.ToString(),
                                                                CEnumerator.DBManager.DBOperators.Along
                                                                );

                                CSQLManager.MakeParm(ref oDS, "OBJECT_ID",
                                                                CEnumerator.DBManager.DataTypes.NUMERIC,
                                                                oChangeRequest.cRAttachments[j].OBJECT_ID.ToString(),
                                                                CEnumerator.DBManager.DBOperators.Along
                                                                );
                                CSQLManager.MakeParm(ref oDS, "OBJECT_TYPE",
                                                                CEnumerator.DBManager.DataTypes.NUMERIC,
                                                                oChangeRequest.cRAttachments[j].OBJECT_TYPE.ToString(),
                                                                CEnumerator.DBManager.DBOperators.Along
                                                                );
                                CSQLManager.MakeParm(ref oDS, "INT_REV_NO",
                                                                CEnumerator.DBManager.DataTypes.NUMERIC,
                                                                oChangeRequest.cRAttachments[j].INT_REV_NO.ToString(),
                                                                CEnumerator.DBManager.DBOperators.Along
                                                                );
                                CSQLManager.MakeParm(ref oDS, "VERSION_NO",
                                                                CEnumerator.DBManager.DataTypes.NUMERIC,
                                                                oChangeRequest.cRAttachments[j].VERSION_NO.ToString(),
                                                                CEnumerator.DBManager.DBOperators.Along
                                                                );
                                CSQLManager.MakeParm(ref oDS, "ATTACHED_BY",
                                                                CEnumerator.DBManager.DataTypes.NUMERIC,
                                                                moBaton.iUserId.ToString(),
                                                                CEnumerator.DBManager.DBOperators.Along
                                                                );
                                CSQLManager.MakeParm(ref oDS, "ATTACHED_ON",
                                                                CEnumerator.DBManager.DataTypes.DATE,
                                                                oTools.GetDate(CEnumerator.TimeAccuracy.Seconds,
                                                                                false,
                                                                                CEnumerator.Utilities.CustomDateFormat.TimeZoneBased
                                                                                ),
                                                                 CEnumerator.DBManager.DBOperators.Along
                                                                 );

                                // The GetSQL overload that takes a table name and a parameter
                                // DataSet is the one this method uses for every insert it queues.
                                oArgs.Add(CSQLManager.GetSQL("CR_ATTACHMENTS", oDS));

                            }
                            else if (nTrnCode == 2)  //delete
                            {
                                // The delete is keyed by CR ID, OBJECT_ID and OBJECT_TYPE, so the
                                // same object attached under another type is left in place.
                                oParams = new List<string>();
                                oParams.Add(nCRId.ToString());
                                oParams.Add(oChangeRequest.cRAttachments[j].OBJECT_ID.ToString());
                                oParams.Add(oChangeRequest.cRAttachments[j].OBJECT_TYPE.ToString());
                                oArgs.Add(CSQLManager.GetSQL(CEnumerator.Modules.CHANGE_MANAGEMENT, (int)CEnumerator.ChangeManagement.DeleteCrAttachment, oParams));
                            }
                        }
                    }
                    #endregion prepare Attachment

                    #region  prepare Save CustomProperties
                    // Custom properties are not queued in oArgs. They are written through
                    // CCustomProperties straight away, before any of the queued statements run.
                    if (oChangeRequest.cRCustomProperty != null && oChangeRequest.cRCustomProperty.Count > 0)
                    {
                        nPropertyCnt = (int)oChangeRequest.cRCustomProperty.Count;
                        int.TryParse(nPropertyCnt.ToString(), out nOperationId);

                        // The schema DataSet provides the INPUT_MAIN and INPUT_PROPERTIES tables
                        // that the rows below are added to.
                        oCustProp = new CCustomProperties(ref moBaton);
                        oDsObjCrProp = new DataSet();
                        oDsObjCrProp = oCustProp.GetSchemaSaveCustomProperties();

                        if (oDsObjCrProp == null && oDsObjCrProp.Tables.Count < 2)
                        {
                            moBaton.Messages.Add(
                                                CMsgManager.GetMessage(CEnumerator.Modules.CHANGE_MANAGEMENT,
                                                                       (int)CEnumerator.StandardMessages.NOT_SET,
                                                                       oParams
                                                                       ),
                                                string.Empty,
                                                -1,
                                                -1,
                                                string.Empty,
                                                1
                                                );
                        }

                        DataRow oDRObjProp = null;

                        // One INPUT_MAIN row ties the whole property set to this CR as the owning
                        // object. OBJECT_REV_NO is DBNull because a CR carries no revision here.
                        oDRObjProp = oDsObjCrProp.Tables["INPUT_MAIN"].NewRow();
                        oDRObjProp["PROCESS_ID"] = oChangeRequest.PROCESS_ID.ToString();
                        oDRObjProp["OBJECT_ID"] = nCRId.ToString();
                        oDRObjProp["OBJECT_TYPE"] = (int)Objects.CR;
                        oDRObjProp["OBJECT_REV_NO"] = DBNull.Value;
                        oDsObjCrProp.Tables["INPUT_MAIN"].Rows.Add(oDRObjProp);

                        // Adds one INPUT_PROPERTIES row per property, each carrying the same
                        // PROCESS_ID as the INPUT_MAIN row so the two tables match up.
                        for (int j = 0; j < nOperationId; j++)
                        {
                            oDRObjProp = null;
                            oDRObjProp = oDsObjCrProp.Tables["INPUT_PROPERTIES"].NewRow();
                            oDRObjProp["PROCESS_ID"] = oChangeRequest.PROCESS_ID.ToString();
                            oDRObjProp["CHAR_FIELD"] = oChangeRequest.cRCustomProperty[j].CHAR_FIELD.ToString();

                            // When CHAR_VALUE or LOV_ID is null, that column is left at its
                            // default in the new row instead of being given a value.
                            if (oChangeRequest.cRCustomProperty[j].CHAR_VALUE != null)
                            {
                                oDRObjProp["CHAR_VALUE"] = oChangeRequest.cRCustomProperty[j].CHAR_VALUE.ToString();
                            }
                            if (oChangeRequest.cRCustomProperty[j].LOV_ID != null)
                            {
                                oDRObjProp["LOV_ID"] = oChangeRequest.cRCustomProperty[j].LOV_ID;
                            }

                            oDsObjCrProp.Tables["INPUT_PROPERTIES"].Rows.Add(oDRObjProp);
                        }
                        // AcceptChanges marks every added row as Unchanged before the DataSet is
                        // passed to SaveCustomProperties.
                        oDsObjCrProp.AcceptChanges();
                        // When this save fails, the method returns Failed. The statements already
                        // queued in oArgs are dropped without running, and the method adds no
                        // message of its own.
                        if (oCustProp.SaveCustomProperties(ref oDsObjCrProp) == CEnumerator.ReturnCode.Failed)
                        {
                            nReturnCode = CEnumerator.ReturnCode.Failed;
                            return nReturnCode;
                        }

                    }
                    #endregion prepare Save CustomProperties
                    #region prepare Object/Resources/Requests

                    // Each object is handled in three parts: its own row, then its requests with
                    // their attachments and comments, then its resources. Because of this order,
                    // the object's statement is queued ahead of the statements for its children.
                    if (oChangeRequest.cRObjects != null && oChangeRequest.cRObjects.Count > 0)
                    {
                        nObjectCount = (int)oChangeRequest.cRObjects.Count;
                        // One CDocument serves every file clone and upload made inside the object
                        // loop.
                        oDocument = new CDocument(ref moBaton);
                        CWorkflow Cworkflow = new CWorkflow(ref moBaton);
                        for (int j = 0; j < nObjectCount; j++)
                        {
                            // When cRObjectDetails is null, no statement is queued for the object
                            // row itself. nCrObjectId then keeps the value left by the previous
                            // object, or -1 for the first object, and the requests and resources
                            // below use that value.
                            if (oChangeRequest.cRObjects[j].cRObjectDetails != null)
                            {
                                // Object codes are 0 to add, 1 to modify and 2 to delete. An
                                // OPERATION_ID whose text does not parse gives 0, which is the add
                                // path.
                                int.TryParse(oChangeRequest.cRObjects[j].cRObjectDetails.OPERATION_ID.ToString(), out nOperationId);
                                // When the input already carries CR_OBJ_ID, it is used directly
                                // and no lookup is made. INT_REV_NO is not read on this path, but
                                // the add/modify branch reads it again below.
                                if (oChangeRequest.cRObjects[j].cRObjectDetails.CR_OBJ_ID != null)
                                {
                                    nCrObjectId = (int)oChangeRequest.cRObjects[j].cRObjectDetails.CR_OBJ_ID;
                                    int.TryParse(oChangeRequest.cRObjects[j].cRObjectDetails.OBJECT_ID.ToString(), out nCrAssetId);
                                    int.TryParse(oChangeRequest.cRObjects[j].cRObjectDetails.OBJECT_TYPE.ToString(), out iCrStatusInNumber);
                                }
                                else
                                {

                                    int.TryParse(oChangeRequest.cRObjects[j].cRObjectDetails.OBJECT_ID.ToString(), out nCrAssetId);
                                    int.TryParse(oChangeRequest.cRObjects[j].cRObjectDetails.OBJECT_TYPE.ToString(), out iCrStatusInNumber);
                                    int.TryParse(oChangeRequest.cRObjects[j].cRObjectDetails.INT_REV_NO.ToString(), out nAssetRev);

                                    // Without a CR_OBJ_ID, modify and delete need the existing ID.
                                    // An add does not, because it receives a new ID from GetNextId
                                    // further down.
                                    if (nOperationId == 2 || nOperationId == 1)
                                    {
                                        oDsFile = new DataSet();

                                        CSQLManager.MakeParm(ref oDsFile, "CR_ID",
                                                                            CEnumerator.DBManager.DataTypes.NUMERIC,
                                                                            nCRId.ToString(),
                                                                            CEnumerator.DBManager.DBOperators.Along
                                                                            );
                                        CSQLManager.MakeParm(ref oDsFile, "OBJECT_ID",
                                                                            CEnumerator.DBManager.DataTypes.NUMERIC,
                                                                            nCrAssetId.ToString(),
                                                                            CEnumerator.DBManager.DBOperators.Along
                                                                            );
                                        CSQLManager.MakeParm(ref oDsFile, "OBJECT_TYPE",
                                                                            CEnumerator.DBManager.DataTypes.NUMERIC,
                                                                            iCrStatusInNumber.ToString(),
                                                                            CEnumerator.DBManager.DBOperators.Along
                                                                            );

                                        // Looks up CR_OBJ_ID in CR_OBJECTS for this CR, object ID
                                        // and object type. If the lookup fails, the method adds a
                                        // message and returns Failed, and none of the queued SQL
                                        // runs.
                                        if (oDBManager.GetFieldValue("CR_OBJECTS", "CR_OBJ_ID", ref nCrObjectId, oDsFile) != CEnumerator.ReturnCode.Successful)
                                        {
                                            moBaton.Messages.Add(
                                                                CMsgManager.GetMessage(CEnumerator.Modules.CHANGE_MANAGEMENT,
                                                                                       (int)CEnumerator.CMManager.FAILED_TO_GET_CR_OBJ_ID,
                                                                                       null
                                                                                       ),
                                                                string.Empty,
                                                                -1,
                                                                -1,
                                                                string.Empty,
                                                                1
                                                                );
                                            nReturnCode = CEnumerator.ReturnCode.Failed;
                                            return nReturnCode;
                                        }
                                    }
                                }

                                // The add and modify paths share the optional revision and
                                // workflow fields built below. The branch at the end then decides
                                // between an insert and an update.
                                if (nOperationId == 0 ||
                                   nOperationId == 1)  //Objects
                                {
                                    int.TryParse(oChangeRequest.cRObjects[j].cRObjectDetails.INT_REV_NO.ToString(), out nAssetRev);
                                    // Enum.TryParse on a numeric string gives that number as the
                                    // enum value even when no named member has it. If parsing
                                    // fails, iObjType stays at its default.
                                    Enum.TryParse(iCrStatusInNumber.ToString(), out iObjType);
                                    int.TryParse(oChangeRequest.cRObjects[j].cRObjectDetails.OBJECT_ID.ToString(), out nCrAssetId);

                                    oDS = new DataSet();
                                    // Each next-revision, team, related-object and date field adds
                                    // a parameter only when it is not null, for both the insert
                                    // and the update.
                                    if (oChangeRequest.cRObjects[j].cRObjectDetails.NEXT_USER_REV_NO_VALUE != null)
                                    {
                                        CSQLManager.MakeParm(ref oDS, "NEXT_USER_REV_NO_VALUE",
                                                                      CEnumerator.DBManager.DataTypes.STRING,
                                                                      oChangeRequest.cRObjects[j].cRObjectDetails.NEXT_USER_REV_NO_VALUE.ToString(),
                                                                      CEnumerator.DBManager.DBOperators.Along
                                                                      );
                                    }
                                    if (oChangeRequest.cRObjects[j].cRObjectDetails.NEXT_USER_REV_NO_INDEX != null)
                                    {
                                        CSQLManager.MakeParm(ref oDS, "NEXT_USER_REV_NO_INDEX",
                                                                      CEnumerator.DBManager.DataTypes.NUMERIC,
                                                                      oChangeRequest.cRObjects[j].cRObjectDetails.NEXT_USER_REV_NO_INDEX.ToString(),
                                                                      CEnumerator.DBManager.DBOperators.Along
                                                                      );
                                    }
                                    if (oChangeRequest.cRObjects[j].cRObjectDetails.NEXT_LCS_CODE != null)
                                    {
                                        CSQLManager.MakeParm(ref oDS, "NEXT_LCS_CODE",
                                                                      CEnumerator.DBManager.DataTypes.STRING,
                                                                      oChangeRequest.cRObjects[j].cRObjectDetails.NEXT_LCS_CODE.ToString(),
                                                                      CEnumerator.DBManager.DBOperators.Along
                                                                      );
                                    }
                                    if (oChangeRequest.cRObjects[j].cRObjectDetails.NEXT_REV_NO_INDEX != null)
                                    {
                                        CSQLManager.MakeParm(ref oDS, "NEXT_REV_NO_INDEX",
                                                                      CEnumerator.DBManager.DataTypes.NUMERIC,
                                                                      oChangeRequest.cRObjects[j].cRObjectDetails.NEXT_REV_NO_INDEX.ToString(),
                                                                      CEnumerator.DBManager.DBOperators.Along
                                                                      );
                                    }
                                    if (oChangeRequest.cRObjects[j].cRObjectDetails.NEXT_LCS_REV_SERIES_ID != null)
                                    {
                                        CSQLManager.MakeParm(ref oDS, "NEXT_LCS_REV_SERIES_ID",
                                                                      CEnumerator.DBManager.DataTypes.NUMERIC,
                                                                      oChangeRequest.cRObjects[j].cRObjectDetails.NEXT_LCS_REV_SERIES_ID.ToString(),
                                                                      CEnumerator.DBManager.DBOperators.Along
                                                                      );
                                    }
                                    if (oChangeRequest.cRObjects[j].cRObjectDetails.IS_LCS_USER_REV_NO_OVERRIDEN != null)
                                    {
                                        CSQLManager.MakeParm(ref oDS, "IS_LCS_USER_REV_NO_OVERRIDEN",
                                                                      CEnumerator.DBManager.DataTypes.NUMERIC,
                                                                      oChangeRequest.cRObjects[j].cRObjectDetails.IS_LCS_USER_REV_NO_OVERRIDEN.ToString(),
                                                                      CEnumerator.DBManager.DBOperators.Along
                                                                      );
                                    }
                                    if (oChangeRequest.cRObjects[j].cRObjectDetails.WF_TEAM_ID != null)
                                    {
                                        CSQLManager.MakeParm(ref oDS, "WF_TEAM_ID",
                                                                      CEnumerator.DBManager.DataTypes.NUMERIC,
                                                                      oChangeRequest.cRObjects[j].cRObjectDetails.WF_TEAM_ID.ToString(),
                                                                      CEnumerator.DBManager.DBOperators.Along
                                                                      );
                                    }
                                    // OVERRIDEN_BY is always set to the current user, so every add
                                    // or modify records who made it.
                                    CSQLManager.MakeParm(ref oDS, "OVERRIDEN_BY",
                                                                  CEnumerator.DBManager.DataTypes.NUMERIC,
                                                                  moBaton.iUserId.ToString(),
                                                                  CEnumerator.DBManager.DBOperators.Along
                                                                  );
                                    if (oChangeRequest.cRObjects[j].cRObjectDetails.RELATED_OBJECT_ID != null)
                                    {
                                        CSQLManager.MakeParm(ref oDS, "RELATED_OBJECT_ID",
                                                                      CEnumerator.DBManager.DataTypes.NUMERIC,
                                                                      oChangeRequest.cRObjects[j].cRObjectDetails.RELATED_OBJECT_ID.ToString(),
                                                                      CEnumerator.DBManager.DBOperators.Along
                                                                      );
                                    }
                                    if (oChangeRequest.cRObjects[j].cRObjectDetails.RELATED_OBJECT_TYPE != null)
                                    {
                                        CSQLManager.MakeParm(ref oDS, "RELATED_OBJECT_TYPE",
                                                                      CEnumerator.DBManager.DataTypes.NUMERIC,
                                                                      oChangeRequest.cRObjects[j].cRObjectDetails.RELATED_OBJECT_TYPE.ToString(),
                                                                      CEnumerator.DBManager.DBOperators.Along
                                                                      );
                                    }
                                    if (oChangeRequest.cRObjects[j].cRObjectDetails.EXPECTED_COMP_DATE != null)
                                    {
                                        CSQLManager.MakeParm(ref oDS, "EXPECTED_COMP_DATE",
                                                                      CEnumerator.DBManager.DataTypes.DATE,
                                                                      oChangeRequest.cRObjects[j].cRObjectDetails.EXPECTED_COMP_DATE.ToString(),
                                                                      CEnumerator.DBManager.DBOperators.Along
                                                                      );
                                    }
                                    #region add object
                                    if (nOperationId == 0)
                                    {
                                        // The new CR_OBJ_ID is taken before the insert runs.
                                        // Requests and resources queued later for this object can
                                        // therefore reference it in the same batch.
                                        nCrObjectId = GetNextId(CEnumerator.ChangeProposal.Identifiers.CrObjectID);
                                        CSQLManager.MakeParm(ref oDS, "CR_OBJ_ID",
                                                                      CEnumerator.DBManager.DataTypes.NUMERIC,
                                                                      nCrObjectId.ToString(),
                                                                      CEnumerator.DBManager.DBOperators.Along
                                                                      );



                                        CSQLManager.MakeParm(ref oDS, "CR_ID",
                                                                      CEnumerator.DBManager.DataTypes.NUMERIC,
                                                                      nCRId.ToString(),
                                                                      CEnumerator.DBManager.DBOperators.Along
                                                                      );

                                        CSQLManager.MakeParm(ref oDS, "OBJECT_ID",
                                                                      CEnumerator.DBManager.DataTypes.NUMERIC,
                                                                      nCrAssetId.ToString(),
                                                                      CEnumerator.DBManager.DBOperators.Along
                                                                      );
                                        CSQLManager.MakeParm(ref oDS, "OBJECT_TYPE",
                                                                      CEnumerator.DBManager.DataTypes.NUMERIC,
                                                                      iCrStatusInNumber.ToString(),
                                                                      CEnumerator.DBManager.DBOperators.Along
                                                                      );
                                        CSQLManager.MakeParm(ref oDS, "INT_REV_NO",
                                                                      CEnumerator.DBManager.DataTypes.NUMERIC,
                                                                      nAssetRev.ToString(),
                                                                      CEnumerator.DBManager.DBOperators.Along
                                                                      );
                                        CSQLManager.MakeParm(ref oDS, "CREATED_BY",
                                                                      CEnumerator.DBManager.DataTypes.NUMERIC,
                                                                      moBaton.iUserId.ToString(),
                                                                      CEnumerator.DBManager.DBOperators.Along
                                                                      );
                                        CSQLManager.MakeParm(ref oDS, "CREATED_ON",
                                                                      CEnumerator.DBManager.DataTypes.DATE,
                                                                      oTools.GetDate(CEnumerator.TimeAccuracy.Seconds,
                                                                      false,
                                                                      CEnumerator.Utilities.CustomDateFormat.TimeZoneBased
                                                                      ),
                                                                      CEnumerator.DBManager.DBOperators.Along
                                                                      );

                                        // A newly added object always starts in OPEN status,
                                        // whatever the input holds.
                                        CSQLManager.MakeParm(ref oDS, "OBJECT_STATUS",
                                                                      CEnumerator.DBManager.DataTypes.NUMERIC,
                                                                      ((int)CEnumerator.ChangeProposal.Status.OPEN).ToString(),
                                                                      CEnumerator.DBManager.DBOperators.Along
                                                                      );
                                        oArgs.Add(CSQLManager.GetSQL("CR_OBJECTS", oDS));

                                    }
                                    #endregion add object

                                    #region modify object.
                                    else if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0)
                                    {
                                        // The update changes only the optional fields that were
                                        // supplied, plus OVERRIDEN_BY. The row is selected by CR
                                        // ID, object ID and the object type taken from iObjType.
                                        strSql = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDS);
                                        oParams = new List<string>();
                                        oParams.Add(strSql);
                                        oParams.Add(nCRId.ToString());
                                        oParams.Add(nCrAssetId.ToString());
                                        oParams.Add(((int)iObjType).ToString());
                                        oArgs.Add(CSQLManager.GetSQL(CEnumerator.Modules.CHANGE_MANAGEMENT, (int)CEnumerator.ChangeManagement.UpdateChangeRequestObject, oParams));
                                    }
                                    #endregion modify object.
                                }
                                else if (nOperationId == 2)      //delete object
                                {
                                    // A delete queues the object's resources, request attachments
                                    // and comments first, keyed by CR ID and CR_OBJ_ID. The object
                                    // row is queued last, so within the batch the dependent rows
                                    // are removed before their parent.
                                    oParams = new List<string>();
                                    oParams.Add(nCRId.ToString());
                                    oParams.Add(nCrObjectId.ToString());
                                    oArgs.Add(CSQLManager.GetSQL(CEnumerator.Modules.CHANGE_MANAGEMENT, (int)CEnumerator.ChangeManagement.DeleteResources, oParams));
                                    oArgs.Add(CSQLManager.GetSQL(CEnumerator.Modules.CHANGE_MANAGEMENT, (int)CEnumerator.ChangeManagement.DeleteRequestAttachments, oParams));
                                    oArgs.Add(CSQLManager.GetSQL(CEnumerator.Modules.CHANGE_MANAGEMENT, (int)CEnumerator.ChangeManagement.DeleteCRObjComments, oParams));

                                    oParams = new List<string>();
                                    oParams.Add(nCRId.ToString());
                                    oParams.Add(nCrAssetId.ToString());
                                    oParams.Add(iCrStatusInNumber.ToString());
                                    // The object row itself is deleted by CR ID, OBJECT_ID and
                                    // OBJECT_TYPE, not by CR_OBJ_ID.
                                    oArgs.Add(CSQLManager.GetSQL(CEnumerator.Modules.CHANGE_MANAGEMENT, (int)CEnumerator.ChangeManagement.DeleteCrObject, oParams));

                                    // Marks that a resource-deleted mail is due and records which
                                    // CR_OBJ_ID it concerns, so the mail can be limited to the
                                    // deleted objects.
                                    bIncludeAssetCrIds = true;
                                    if (reqIDList == null)
                                    {
                                        reqIDList = new List<int>();
                                    }
                                    reqIDList.Add(nCrObjectId);
                                }
                            }
                            // Requests are processed even when the object details were null. In
                            // that case they attach to whatever nCrObjectId currently holds.
                            if (oChangeRequest.cRObjects[j].cRObjectChangeRequests != null && oChangeRequest.cRObjects[j].cRObjectChangeRequests.Count > 0)
                            {
                                for (int r = 0; r < oChangeRequest.cRObjects[j].cRObjectChangeRequests.Count; r++)
                                {
                                    // Request codes are 0 to insert, 1 to update and 2 to delete.
                                    // This assignment replaces the object's code in nOperationId,
                                    // which the object branch above has already used.
                                    int.TryParse(oChangeRequest.cRObjects[j].cRObjectChangeRequests[r].cRRequestDetails.OPERATION_ID.ToString(), out nOperationId);
                                    if (nOperationId == 0 || nOperationId == 1)  //Requests
                                    {
                                        oDS = new DataSet();
                                        // As with objects, each request text or number field adds
                                        // a SET item only when it is not null.
                                        if (oChangeRequest.cRObjects[j].cRObjectChangeRequests[r].cRRequestDetails.CHANGE_DESCRIPTION != null)
                                        {
                                            CSQLManager.MakeParm(ref oDS, "CHANGE_DESCRIPTION",
                                                                          CEnumerator.DBManager.DataTypes.STRING,
                                                                          oChangeRequest.cRObjects[j].cRObjectChangeRequests[r].cRRequestDetails.CHANGE_DESCRIPTION.ToString(),
                                                                          CEnumerator.DBManager.DBOperators.Along
                                                                          );
                                        }
                                        if (oChangeRequest.cRObjects[j].cRObjectChangeRequests[r].cRRequestDetails.REASON_FOR_CHANGE != null)
                                        {
                                            CSQLManager.MakeParm(ref oDS, "REASON_FOR_CHANGE",
                                                                          CEnumerator.DBManager.DataTypes.STRING,
                                                                          oChangeRequest.cRObjects[j].cRObjectChangeRequests[r].cRRequestDetails.REASON_FOR_CHANGE.ToString(),
                                                                          CEnumerator.DBManager.DBOperators.Along
                                                                          );
                                        }
                                        if (oChangeRequest.cRObjects[j].cRObjectChangeRequests[r].cRRequestDetails.CAUSE_CODE_ID != null)
                                        {
                                            // The input field CAUSE_CODE_ID is stored in the
                                            // column CAUSE_CODE.
                                            CSQLManager.MakeParm(ref oDS, "CAUSE_CODE",
                                                                          CEnumerator.DBManager.DataTypes.NUMERIC,
                                                                          oChangeRequest.cRObjects[j].cRObjectChangeRequests[r].cRRequestDetails.CAUSE_CODE_ID.ToString(),
                                                                          CEnumerator.DBManager.DBOperators.Along
                                                                          );
                                        }
                                        if (oChangeRequest.cRObjects[j].cRObjectChangeRequests[r].cRRequestDetails.PRIORITY != null)
                                        {
                                            CSQLManager.MakeParm(ref oDS, "PRIORITY",
                                                                          CEnumerator.DBManager.DataTypes.NUMERIC,
                                                                          oChangeRequest.cRObjects[j].cRObjectChangeRequests[r].cRRequestDetails.PRIORITY.ToString(),
                                                                          CEnumerator.DBManager.DBOperators.Along
                                                                          );
                                        }
                                        if (oChangeRequest.cRObjects[j].cRObjectChangeRequests[r].cRRequestDetails.REQUEST_REMARKS != null)
                                        {
                                            CSQLManager.MakeParm(ref oDS, "REQUEST_REMARKS",
                                                                          CEnumerator.DBManager.DataTypes.STRING,
                                                                          oChangeRequest.cRObjects[j].cRObjectChangeRequests[r].cRRequestDetails.REQUEST_REMARKS.ToString(),
                                                                          CEnumerator.DBManager.DBOperators.Along
                                                                          );
                                        }
                                        // The edit stamp is always present, so an update of a
                                        // request always has at least these two SET items.
                                        CSQLManager.MakeParm(ref oDS, "LAST_EDITED_BY",
                                                                     CEnumerator.DBManager.DataTypes.NUMERIC,
                                                                     moBaton.iUserId.ToString(),
                                                                     CEnumerator.DBManager.DBOperators.Along
                                                                     );
                                        CSQLManager.MakeParm(ref oDS, "LAST_EDITED_ON",
                                                                     CEnumerator.DBManager.DataTypes.DATE,
                                                                     oTools.GetDate(CEnumerator.TimeAccuracy.Seconds,
                                                                     false,
                                                                     CEnumerator.Utilities.CustomDateFormat.TimeZoneBased
                                                                     ),
                                                                     CEnumerator.DBManager.DBOperators.Along
                                                                     );
                                        if (nOperationId == 0)   //insert
                                        {
                                            // The new request ID comes from GetNextId. The row is
                                            // linked to the current CR and to nCrObjectId and
                                            // starts in OPEN status, with the current user and
                                            // time as the requester.
                                            nRequestId = GetNextId(CEnumerator.ChangeProposal.Identifiers.CrRequestID);

                                            CSQLManager.MakeParm(ref oDS, "REQUEST_BY",
                                                                          CEnumerator.DBManager.DataTypes.NUMERIC,
                                                                          moBaton.iUserId.ToString(),
                                                                          CEnumerator.DBManager.DBOperators.Along
                                                                          );
                                            CSQLManager.MakeParm(ref oDS, "REQUEST_ON",
                                                                        CEnumerator.DBManager.DataTypes.DATE,
                                                                        oTools.GetDate(CEnumerator.TimeAccuracy.Seconds,
                                                                        false,
                                                                        CEnumerator.Utilities.CustomDateFormat.TimeZoneBased
                                                                        ),
                                                                        CEnumerator.DBManager.DBOperators.Along
                                                                        );
                                            CSQLManager.MakeParm(ref oDS, "REQUEST_STATUS",
                                                                        CEnumerator.DBManager.DataTypes.NUMERIC,
                                                                        ((int)CEnumerator.ChangeProposal.Status.OPEN).ToString(),
                                                                        CEnumerator.DBManager.DBOperators.Along
                                                                        );

                                            CSQLManager.MakeParm(ref oDS, "REQUEST_ID",
                                                                         CEnumerator.DBManager.DataTypes.NUMERIC,
                                                                         nRequestId.ToString(),
                                                                         CEnumerator.DBManager.DBOperators.Along
                                                                         );

                                            CSQLManager.MakeParm(ref oDS, "CR_ID",
                                                                        CEnumerator.DBManager.DataTypes.NUMERIC,
                                                                        nCRId.ToString(),
                                                                        CEnumerator.DBManager.DBOperators.Along
                                                                        );
                                            CSQLManager.MakeParm(ref oDS, "CR_OBJ_ID",
                                                                        CEnumerator.DBManager.DataTypes.NUMERIC,
                                                                        nCrObjectId.ToString(),
                                                                        CEnumerator.DBManager.DBOperators.Along
                                                                        );

                                            oArgs.Add(CSQLManager.GetSQL("CR_REQUESTS", oDS));
                                        }
                                        else if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0)  //update
                                        {
                                            // An update takes its REQUEST_ID from the input. The
                                            // UpdateCRRequest template receives the SET text, then
                                            // the CR ID, then the request ID.
                                            int.TryParse(oChangeRequest.cRObjects[j].cRObjectChangeRequests[r].cRRequestDetails.REQUEST_ID.ToString(), out nRequestId);

                                            strSql = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDS);
                                            oParams = new List<string>();
                                            oParams.Add(strSql);
                                            oParams.Add(nCRId.ToString());
                                            oParams.Add(nRequestId.ToString());

                                            oArgs.Add(CSQLManager.GetSQL(CEnumerator.Modules.CHANGE_MANAGEMENT, (int)CEnumerator.ChangeManagement.UpdateCRRequest, oParams));
                                        }


                                    }
                                    else if (nOperationId == 2)    //delete request
                                    {
                                        // A request delete first removes its comments and
                                        // attachments by request ID alone. The request row itself
                                        // is then deleted by CR ID and request ID together.
                                        int.TryParse(oChangeRequest.cRObjects[j].cRObjectChangeRequests[r].cRRequestDetails.REQUEST_ID.ToString(), out nRequestId);

                                        oParams = new List<string>();
                                        oParams.Add(nRequestId.ToString());
                                        oArgs.Add(CSQLManager.GetSQL(CEnumerator.Modules.CHANGE_MANAGEMENT, (int)CEnumerator.ChangeManagement.DeleteRequestComments, oParams));
                                        oArgs.Add(CSQLManager.GetSQL(CEnumerator.Modules.CHANGE_MANAGEMENT, (int)CEnumerator.ChangeManagement.DeleteRequestAttachment, oParams));

                                        oParams = new List<string>();
                                        oParams.Add(nCRId.ToString());
                                        oParams.Add(nRequestId.ToString());
                                        oArgs.Add(CSQLManager.GetSQL(CEnumerator.Modules.CHANGE_MANAGEMENT, (int)CEnumerator.ChangeManagement.DeleteCRRequest, oParams));
                                    }

                                    // Request attachments accept 0 to insert and 2 to delete. Any
                                    // other code queues nothing.
                                    if (oChangeRequest.cRObjects[j].cRObjectChangeRequests[r].cRRequestAttachments != null && oChangeRequest.cRObjects[j].cRObjectChangeRequests[r].cRRequestAttachments.Count > 0)
                                    {
                                        nRequestAttchCnt = (int)oChangeRequest.cRObjects[j].cRObjectChangeRequests[r].cRRequestAttachments.Count;
                                        int.TryParse(nRequestAttchCnt.ToString(), out nOperationId);
                                        for (int k = 0; k < nOperationId; k++)
                                        {
                                            int.TryParse(oChangeRequest.cRObjects[j].cRObjectChangeRequests[r].cRRequestAttachments[k].OPERATION_ID.ToString(), out nTrnCode);
                                            // Reset for each attachment so that an ID from a
                                            // previous attachment never carries over. If no branch
                                            // below sets it, the row is queued with OBJECT_ID 0.
                                            nAttachObjId = 0;
                                            if (nTrnCode == 0)
                                            {
                                                // An OBJECT_ID equal to int.MinValue is handled the
                                                // same way as a missing one, which sends the
                                                // attachment to the file-upload path.
                                                if (oChangeRequest.cRObjects[j].cRObjectChangeRequests[r].cRRequestAttachments[k].OBJECT_ID != null && oChangeRequest.cRObjects[j].cRObjectChangeRequests[r].cRRequestAttachments[k].OBJECT_ID != int.MinValue)
                                                {
                                                    // Only a drawing marked CREATECOPY is cloned into a
                                                    // new file. Any other object, or a drawing without
                                                    // CREATECOPY, is attached by its existing ID.
                                                    if (oChangeRequest.cRObjects[j].cRObjectChangeRequests[r].cRRequestAttachments[k].CREATECOPY)
                                                    {
                                                        if (oChangeRequest.cRObjects[j].cRObjectChangeRequests[r].cRRequestAttachments[k].OBJECT_TYPE == (int)CEnumerator.Objects.DRAWING)
                                                        {
                                                            oParams = new List<string>();
                                                            oParams.Add(oChangeRequest.cRObjects[j].cRObjectChangeRequests[r].cRRequestAttachments[k].OBJECT_ID.ToString());
                                                            // Reads the drawing's record to get its document
                                                            // type and file. If no row comes back, the method
                                                            // adds INVALID_RECORD and returns Failed.
                                                            moDataSETTemp = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CHANGE_MANAGEMENT, (int)CEnumerator.Shared.GetDrawing, oParams), false);
                                                            if (moDataSETTemp == null || moDataSETTemp.Tables.Count == 0 || moDataSETTemp.Tables[0].Rows.Count == 0)
                                                            {
                                                                moBaton.Messages.Add(
                                                                         CMsgManager.GetMessage(CEnumerator.Modules.SHARED,
                                                                                                (int)CEnumerator.SharedStandardMessages.INVALID_RECORD,
                                                                                                null),
                                                                         string.Empty,
                                                                         -1,
                                                                         -1,
                                                                         string.Empty,
                                                                         1
                                                                         );
                                                                nReturnCode = CEnumerator.ReturnCode.Failed;
                                                                return nReturnCode;
                                                            }
                                                            // DOC_TYPE is parsed into nAttachCnt, which is
                                                            // reused here, and FILE_ID into nAssetDocId. A value
                                                            // that does not parse becomes 0.
                                                            int.TryParse(moDataSETTemp.Tables[0].Rows[0]["DOC_TYPE"].ToString(), out nAttachCnt);
                                                            int.TryParse(moDataSETTemp.Tables[0].Rows[0]["FILE_ID"].ToString(), out nAssetDocId);
                                                            // Maps the drawing's document type to a clone type.
                                                            // A DrawingFile gives IntermediateGraphics, a
                                                            // NativeFile or MarkupFile gives NativeGraphics, and
                                                            // anything else gives Other.
                                                            if (nAttachCnt == (int)CEnumerator.Drawing.DrawingFile)
                                                            {
                                                                docType = CEnumerator.Document.DocumentType.IntermediateGraphics;
                                                            }
                                                            else
                                                            {
                                                                if (nAttachCnt == (int)CEnumerator.Drawing.NativeFile || nAttachCnt == (int)CEnumerator.Drawing.MarkupFile)
                                                                {
                                                                    docType = CEnumerator.Document.DocumentType.NativeGraphics;
                                                                }
                                                                else
                                                                {
                                                                    docType = CEnumerator.Document.DocumentType.Other;
                                                                }
                                                            }

                                                            // The input attachment's OBJECT_TYPE is rewritten
                                                            // before the clone is attempted, so the caller's
                                                            // object keeps DRAWINGFILEWL even when the clone
                                                            // fails. On success, this new type is the one
                                                            // written into the attachment row.
                                                            oChangeRequest.cRObjects[j].cRObjectChangeRequests[r].cRRequestAttachments[k].OBJECT_TYPE = (int)CEnumerator.Objects.DRAWINGFILEWL;
                                                            // FileClone returns the new file's ID in
                                                            // nAttachObjId; that ID, not the drawing's, is what
                                                            // the attachment row stores.
                                                            if (oDocument.FileClone(nAssetDocId, ref nAttachObjId, "", docType) != CEnumerator.ReturnCode.Successful)
                                                            {
                                                                oParams = new List<string>();
                                                                oParams.Add("Failed to clone file");
                                                                moBaton.Messages.Add(
                                                                                     CMsgManager.GetMessage(CEnumerator.Modules.SHARED,
                                                                                                            (int)CEnumerator.SharedStandardMessages.NOT_SET,
                                                                                                            oParams
                                                                                                            ),
                                                                                     string.Empty,
                                                                                     -1,
                                                                                     -1,
                                                                                     string.Empty,
                                                                                     1
                                                                                     );
                                                                return CEnumerator.ReturnCode.Failed;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            int.TryParse(oChangeRequest.cRObjects[j].cRObjectChangeRequests[r].cRRequestAttachments[k].OBJECT_ID.ToString(), out nAttachObjId);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        int.TryParse(oChangeRequest.cRObjects[j].cRObjectChangeRequests[r].cRRequestAttachments[k].OBJECT_ID.ToString(), out nAttachObjId);
                                                    }
                                                }
                                                else
                                                {
                                                    // With no usable object ID, a file is registered
                                                    // through ManageFile, but only when both FILE_URL
                                                    // and FILE_NAME are non-empty. Otherwise
                                                    // nAttachObjId stays 0.
                                                    if (oChangeRequest.cRObjects[j].cRObjectChangeRequests[r].cRRequestAttachments[k].FILE_URL != null && oChangeRequest.cRObjects[j].cRObjectChangeRequests[r].cRRequestAttachments[k].FILE_URL.Length > 0)
                                                    {
                                                        // A null FILE_NAME throws here, and the catch block
                                                        // turns the exception into Failed.
                                                        if (oChangeRequest.cRObjects[j].cRObjectChangeRequests[r].cRRequestAttachments[k].FILE_NAME.Length > 0)
                                                        {
                                                            docType = CEnumerator.Document.DocumentType.Other;
                                                            if ((oDocument.ManageFile(docType,
                                                                                    oChangeRequest.cRObjects[j].cRObjectChangeRequests[r].cRRequestAttachments[k].FILE_NAME,
                                                                                    oChangeRequest.cRObjects[j].cRObjectChangeRequests[r].cRRequestAttachments[k].FILE_URL,
                                                                                    "",
                                                                                    0,
                                                                                    ref nAttachObjId
                                                                                    )) != CEnumerator.ReturnCode.Successful)
                                                            {
                                                                oParams = new List<string>();
                                                                oParams.Add("Failed to update file");
                                                                moBaton.Messages.Add(
                                                                                     CMsgManager.GetMessage(CEnumerator.Modules.SHARED,
                                                                                                            (int)CEnumerator.SharedStandardMessages.NOT_SET,
                                                                                                            oParams
                                                                                                            ),
                                                                                     string.Empty,
                                                                                     -1,
                                                                                     -1,
                                                                                     string.Empty,
                                                                                     1
                                                                                     );
                                                                return CEnumerator.ReturnCode.Failed;
                                                            }
                                                        }
                                                    }
                                                }

                                                // REQUEST_ID is read from the request details for
                                                // each attachment. For a newly inserted request,
                                                // this value replaces the one that GetNextId
                                                // produced above.
                                                int.TryParse(oChangeRequest.cRObjects[j].cRObjectChangeRequests[r].cRRequestDetails.REQUEST_ID.ToString(), out nRequestId);
                                                oDS = new DataSet();
                                                CSQLManager.MakeParm(ref oDS, "REQUEST_ID",
                                                                              CEnumerator.DBManager.DataTypes.NUMERIC,
                                                                              nRequestId.ToString(),
                                                                              CEnumerator.DBManager.DBOperators.Along
                                                                              );
                                                CSQLManager.MakeParm(ref oDS, "OBJECT_ID",
                                                                              CEnumerator.DBManager.DataTypes.NUMERIC,
                                                                              nAttachObjId.ToString(),
                                                                              CEnumerator.DBManager.DBOperators.Along
                                                                              );
                                                CSQLManager.MakeParm(ref oDS, "OBJECT_TYPE",
                                                                              CEnumerator.DBManager.DataTypes.NUMERIC,
                                                                              oChangeRequest.cRObjects[j].cRObjectChangeRequests[r].cRRequestAttachments[k].OBJECT_TYPE.ToString(),
                                                                              CEnumerator.DBManager.DBOperators.Along
                                                                              );
                                                CSQLManager.MakeParm(ref oDS, "REMARKS",
                                                                              CEnumerator.DBManager.DataTypes.STRING,
                                                                              oChangeRequest.cRObjects[j].cRObjectChangeRequests[r].cRRequestAttachments[k].REMARKS,
                                                                              CEnumerator.DBManager.DBOperators.Along
                                                                              );
                                                CSQLManager.MakeParm(ref oDS, "LAST_EDITED_BY",
                                                                              CEnumerator.DBManager.DataTypes.NUMERIC,
                                                                              moBaton.iUserId.ToString(),
                                                                              CEnumerator.DBManager.DBOperators.Along
                                                                              );
                                                CSQLManager.MakeParm(ref oDS, "LAST_EDITED_ON",
                                                                              CEnumerator.DBManager.DataTypes.DATE,
                                                                              oTools.GetDate(CEnumerator.TimeAccuracy.Seconds,
                                                                              false,
                                                                              CEnumerator.Utilities.CustomDateFormat.TimeZoneBased
                                                                              ),
                                                                              CEnumerator.DBManager.DBOperators.Along
                                                                              );

                                                // Each inserted attachment row records the current
                                                // user and time as the last editor, together with
                                                // the attachment's remarks.
                                                oArgs.Add(CSQLManager.GetSQL("CR_REQUEST_ATTACHMENTS", oDS));
                                            }
                                            else if (nTrnCode == 2)
                                            {
                                                // The delete is keyed by request ID, OBJECT_ID and
                                                // OBJECT_TYPE, as given in the input.
                                                int.TryParse(oChangeRequest.cRObjects[j].cRObjectChangeRequests[r].cRRequestDetails.REQUEST_ID.ToString(), out nRequestId);

                                                oParams = new List<string>();
                                                oParams.Add(nRequestId.ToString());
                                                oParams.Add(oChangeRequest.cRObjects[j].cRObjectChangeRequests[r].cRRequestAttachments[k].OBJECT_ID.ToString());
                                                oParams.Add(oChangeRequest.cRObjects[j].cRObjectChangeRequests[r].cRRequestAttachments[k].OBJECT_TYPE.ToString());

                                                oArgs.Add(CSQLManager.GetSQL(CEnumerator.Modules.CHANGE_MANAGEMENT, (int)CEnumerator.ChangeManagement.DeleteRequestAttach, oParams));


                                            }

                                        }
                                    }

                                    // Comment codes are 0 to insert, 1 to update and 2 to delete.
                                    // Any other code queues nothing.
                                    if (oChangeRequest.cRObjects[j].cRObjectChangeRequests[r].cRRequestComments != null && oChangeRequest.cRObjects[j].cRObjectChangeRequests[r].cRRequestComments.Count > 0)
                                    {
                                        nCommentCnt = (int)oChangeRequest.cRObjects[j].cRObjectChangeRequests[r].cRRequestComments.Count;
                                        int.TryParse(nCommentCnt.ToString(), out nOperationId);

                                        for (int k = 0; k < nOperationId; k++)
                                        {
                                            int.TryParse(oChangeRequest.cRObjects[j].cRObjectChangeRequests[r].cRRequestComments[k].OPERATION_ID.ToString(), out nTrnCode);

                                            if (nTrnCode == 0)
                                            {
                                                // Each new comment gets its own ID from GetNextId
                                                // and is always stored as a GENERAL comment under
                                                // the request's input REQUEST_ID.
                                                int nCommentId = GetNextId(CEnumerator.ChangeProposal.Identifiers.CrCommentId);

                                                int.TryParse(oChangeRequest.cRObjects[j].cRObjectChangeRequests[r].cRRequestDetails.REQUEST_ID.ToString(), out nRequestId);
                                                oDS = new DataSet();

                                                CSQLManager.MakeParm(ref oDS, "REQUEST_ID",
                                                                              CEnumerator.DBManager.DataTypes.NUMERIC,
                                                                              nRequestId.ToString(),
                                                                              CEnumerator.DBManager.DBOperators.Along
                                                                              );

                                                CSQLManager.MakeParm(ref oDS, "COMMENT_ID",
                                                                              CEnumerator.DBManager.DataTypes.NUMERIC,
                                                                              nCommentId.ToString(),
                                                                              CEnumerator.DBManager.DBOperators.Along
                                                                              );
                                                CSQLManager.MakeParm(ref oDS, "COMMENT_TYPE",
                                                                             CEnumerator.DBManager.DataTypes.NUMERIC,
                                                                             ((int)CEnumerator.ChangeProposal.Comment.GENERAL).ToString(),
                                                                             CEnumerator.DBManager.DBOperators.Along
                                                                             );
                                                // A null COMMENT throws at ToString, and the catch
                                                // block turns the exception into Failed.
                                                CSQLManager.MakeParm(ref oDS, "COMMENT",
                                                                             CEnumerator.DBManager.DataTypes.STRING,
                                                                             oChangeRequest.cRObjects[j].cRObjectChangeRequests[r].cRRequestComments[k].COMMENT.ToString(),
                                                                             CEnumerator.DBManager.DBOperators.Along
                                                                             );
                                                CSQLManager.MakeParm(ref oDS, "COMMENTED_BY",
                                                                             CEnumerator.DBManager.DataTypes.NUMERIC,
                                                                             moBaton.iUserId.ToString(),
                                                                             CEnumerator.DBManager.DBOperators.Along
                                                                             );
                                                CSQLManager.MakeParm(ref oDS, "COMMENTED_ON",
                                                                             CEnumerator.DBManager.DataTypes.DATE,
                                                                             oTools.GetDate(CEnumerator.TimeAccuracy.Seconds,
                                                                             false,
                                                                             CEnumerator.Utilities.CustomDateFormat.TimeZoneBased
                                                                             ),
                                                                             CEnumerator.DBManager.DBOperators.Along
                                                                             );

                                                oArgs.Add(CSQLManager.GetSQL("CR_REQUEST_COMMENTS", oDS));
                                            }
                                            else if (nTrnCode == 1)
                                            {
                                                // An update rewrites the comment text and sets the
                                                // commenter and time to the current user and now.
                                                // The row is selected by COMMENT_ID alone.
                                                oDS = new DataSet();

                                                CSQLManager.MakeParm(ref oDS, "COMMENT",
                                                                             CEnumerator.DBManager.DataTypes.STRING,
                                                                             oChangeRequest.cRObjects[j].cRObjectChangeRequests[r].cRRequestComments[k].COMMENT.ToString(),
                                                                             CEnumerator.DBManager.DBOperators.Along
                                                                             );
                                                CSQLManager.MakeParm(ref oDS, "COMMENTED_BY",
                                                                             CEnumerator.DBManager.DataTypes.NUMERIC,
                                                                             moBaton.iUserId.ToString(),
                                                                             CEnumerator.DBManager.DBOperators.Along
                                                                             );
                                                CSQLManager.MakeParm(ref oDS, "COMMENTED_ON",
                                                                             CEnumerator.DBManager.DataTypes.DATE,
                                                                             oTools.GetDate(CEnumerator.TimeAccuracy.Seconds,
                                                                             false,
                                                                             CEnumerator.Utilities.CustomDateFormat.TimeZoneBased
                                                                             ),
                                                                             CEnumerator.DBManager.DBOperators.Along
                                                                             );

                                                strSql = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDS);
                                                oParams = new List<string>();
                                                oParams.Add(strSql);
                                                oParams.Add(oChangeRequest.cRObjects[j].cRObjectChangeRequests[r].cRRequestComments[k].COMMENT_ID.ToString());

                                                oArgs.Add(CSQLManager.GetSQL(CEnumerator.Modules.CHANGE_MANAGEMENT, (int)CEnumerator.ChangeManagement.UpdateComment, oParams));
                                            }
                                            else if (nTrnCode == 2)
                                            {

                                                int.TryParse(oChangeRequest.cRObjects[j].cRObjectChangeRequests[r].cRRequestDetails.REQUEST_ID.ToString(), out nRequestId);

                                                // A comment delete uses COMMENT_ID alone; the
                                                // REQUEST_ID parsed just above does not take part in
                                                // it.
                                                oParams = new List<string>();
                                                oParams.Add(oChangeRequest.cRObjects[j].cRObjectChangeRequests[r].cRRequestComments[k].COMMENT_ID.ToString());
                                                oArgs.Add(CSQLManager.GetSQL(CEnumerator.Modules.CHANGE_MANAGEMENT, (int)CEnumerator.ChangeManagement.DeleteCRComments, oParams));
                                            }
                                        }
                                    }

                                }
                            }
                            // Resources accept 0 to insert and 2 to delete only; there is no
                            // update path for them.
                            if (oChangeRequest.cRObjects[j].cRObjectResources != null && oChangeRequest.cRObjects[j].cRObjectResources.Count > 0)
                            {
                                lResourceCnt = (int)oChangeRequest.cRObjects[j].cRObjectResources.Count;
                                int.TryParse(lResourceCnt.ToString(), out nObjResCount);
                                for (int k = 0; k < nObjResCount; k++)
                                {
                                    int.TryParse(oChangeRequest.cRObjects[j].cRObjectResources[k].OPERATION_ID.ToString(), out nOperationId);

                                    if (nOperationId == 0)
                                    {
                                        oDS = new DataSet();

                                        // A resource row links the user to this CR and to
                                        // nCrObjectId, which is either the object just added or
                                        // looked up, or the value carried over from an earlier
                                        // object.
                                        CSQLManager.MakeParm(ref oDS, "CR_ID",
                                                                     CEnumerator.DBManager.DataTypes.NUMERIC,
                                                                     nCRId.ToString(),
                                                                     CEnumerator.DBManager.DBOperators.Along
                                                                     );
                                        CSQLManager.MakeParm(ref oDS, "CR_OBJ_ID",
                                                                     CEnumerator.DBManager.DataTypes.NUMERIC,
                                                                     nCrObjectId.ToString(),
                                                                     CEnumerator.DBManager.DBOperators.Along
                                                                     );
                                        CSQLManager.MakeParm(ref oDS, "SEQUENCE",
                                                                     CEnumerator.DBManager.DataTypes.NUMERIC,
                                                                     oChangeRequest.cRObjects[j].cRObjectResources[k].SEQUENCE.ToString(),
                                                                     CEnumerator.DBManager.DBOperators.Along
                                                                     );
                                        CSQLManager.MakeParm(ref oDS, "APPROVE_TYPE",
                                                                     CEnumerator.DBManager.DataTypes.NUMERIC,
                                                                     oChangeRequest.cRObjects[j].cRObjectResources[k].APPROVE_TYPE.ToString(),
                                                                     CEnumerator.DBManager.DBOperators.Along
                                                                     );
                                        CSQLManager.MakeParm(ref oDS, "USER_ID",
                                                                     CEnumerator.DBManager.DataTypes.NUMERIC,
                                                                     oChangeRequest.cRObjects[j].cRObjectResources[k].USER_ID.ToString(),
                                                                     CEnumerator.DBManager.DBOperators.Along
                                                                     );

                                        oArgs.Add(CSQLManager.GetSQL("CR_OBJECT_RESOURCES", oDS));
                                    }
                                    else if (nOperationId == 2)
                                    {
                                        // A resource is deleted by CR ID, CR_OBJ_ID and USER_ID,
                                        // so only that user's entry on this object is removed.
                                        oParams = new List<string>();
                                        oParams.Add(nCRId.ToString());
                                        oParams.Add(nCrObjectId.ToString());
                                        oParams.Add(oChangeRequest.cRObjects[j].cRObjectResources[k].USER_ID.ToString());
                                        oArgs.Add(CSQLManager.GetSQL(CEnumerator.Modules.CHANGE_MANAGEMENT, (int)CEnumerator.ChangeManagement.DeleteCRObjResource, oParams));
                                    }
                                }
                            }

                        }
                    }
                    #endregion prepare Object/Resources/Requests
                }

                if (bIncludeAssetCrIds)
                {
                    // Builds the filter for the mail query from the deleted objects. For example,
                    // IDs 12 and 15 give " AND CRO.CR_OBJ_ID IN(12,15)".
                    mailCrIdsWhereClause = " AND CRO.CR_OBJ_ID IN(" + string.Join(",", reqIDList.ToArray()) + ")";


                    // This first SendMail call runs before the batch, while the queued deletes
                    // have not yet run, and fills oDsMail by reference. If it fails, the method
                    // returns Failed and none of the SQL runs.
                    if (SendMail(nCRId, CEnumerator.Mail.MailOperationList.CRRESOURCEDELETED, ref oDsMail, false, mailCrIdsWhereClause) != CEnumerator.ReturnCode.Successful)
                    {
                        moBaton.Messages.Add(
                                            CMsgManager.GetMessage(CEnumerator.Modules.MAIL_WORKS,
                                            (int)CEnumerator.MailSystem.MAIL_FAILED,
                                            null
                                             ),
                                             string.Empty,
                                             -1,
                                             -1,
                                             string.Empty,
                                             1
                                             );
                        nReturnCode = CEnumerator.ReturnCode.Failed;
                        return nReturnCode;
                    }
                }

                // All queued statements go to one ExecuteSQL call. An empty list skips the call
                // and still counts as success. A failure here returns Failed without a message
                // from this method.
                if (oArgs.Count > 0 && oDBManager.ExecuteSQL(oArgs) != CEnumerator.ReturnCode.Successful)
                {
                    nReturnCode = CEnumerator.ReturnCode.Failed;
                    return nReturnCode;
                }
                // The second SendMail call runs after the batch, with true and the oDsMail filled
                // earlier. Its failure does not undo any change; it only adds a message and sets
                // emailNot.
                if (bIncludeAssetCrIds && SendMail(nCRId, CEnumerator.Mail.MailOperationList.CRRESOURCEDELETED, ref oDsMail, true) != CEnumerator.ReturnCode.Successful)
                {
                    moBaton.Messages.Add(
                                        CMsgManager.GetMessage(CEnumerator.Modules.CHANGE_MANAGEMENT,
                                        (int)CEnumerator.Administration.CR_REASSIGNMENT_MAIL_FAIL,
                                        null
                                         ),
                                         string.Empty,
                                         -1,
                                         -1,
                                         string.Empty,
                                         1
                                         );
                    emailNot = true;
                }

                // Reached only when every step above succeeded; a failed mail after the batch
                // still counts as success at this point.
                nReturnCode = CEnumerator.ReturnCode.Successful;
            }
            catch (Exception Exc)
            {
                // Any exception thrown while building or running the statements becomes Failed,
                // with the exception text passed as the parameter of a SYSTEM_ERROR message.
                nReturnCode = CEnumerator.ReturnCode.Failed;
                oErrParam = new List<string>();
                oErrParam.Add(Exc.Message);

                moBaton.Messages.Add(
                                    CMsgManager.GetMessage(CEnumerator.Modules.CHANGE_MANAGEMENT,
                                    (int)CEnumerator.SharedStandardMessages.SYSTEM_ERROR,
                                    oErrParam,
                                    1),
                                    string.Empty,
                                    -1,
                                    -1,
                                    string.Empty,
                                    1
                                    );
            }
            finally
            {

                // A commit failure turns Successful into Failed. On every other path the code
                // keeps Failed and rolls back; both actions depend on bIsTrnNtStart being true.
                if (nReturnCode == CEnumerator.ReturnCode.Successful)
                {
                    if (bIsTrnNtStart == true)
                    {
                        bIsTrnNtStart = false;
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.Successful)
                        {
                            oTools.TransactionErrorLogger("Method Name : Update CR" + "\t" + " Transaction Commit Failed");
                            nReturnCode = CEnumerator.ReturnCode.Failed;
                        }
                    }
                }
                else
                {
                    nReturnCode = CEnumerator.ReturnCode.Failed;
                    if (bIsTrnNtStart == true)
                    {
                        bIsTrnNtStart = false;
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.Successful)
                        {
                            oTools.TransactionErrorLogger("Method Name : Update CR" + "\t" + " Transaction Rollback Failed");
                            nReturnCode = CEnumerator.ReturnCode.Failed;
                        }
                    }
                }

                // The leak check runs before the working objects are released, and it runs on
                // every path, including early returns and exceptions.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ToEnsureNoLeak);
                oDiag = null;
                oTools = null;
                oCustProp = null;
                oDBManager = null;
                oDsObjCrProp = null;
                oErrParam = null;
                oParams = null;
                oArgs = null;
                oDS = null;
                oDocument = null;
            }
            // MailFailed replaces Successful only when the post-batch mail failed and nothing else
            // failed; a Failed result is returned unchanged.
            if (emailNot && nReturnCode == CEnumerator.ReturnCode.Successful)
            {
                nReturnCode = CEnumerator.ReturnCode.MailFailed;
            }
            return nReturnCode;
        }
        #endregion UpdateChangeRequests
    }
}
