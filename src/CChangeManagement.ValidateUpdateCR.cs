/*
 * Checks a change request update before it is saved. Each broken rule adds a message to
 * moBaton.Messages, and the method returns SUCCESS only when no check cleared bVerify. Required
 * input is checked first. Next come the stored creator, project and status of the CR, which drive
 * the header permission, ownership and project rules. Then each object is walked, then its
 * requests, then each request's attachments and comments, with checks chosen by OPERATION_ID;
 * custom properties come last. Locals such as iOwner, iRequester and iPrjProject carry across
 * these stages, so check order decides what later rules see.
 */
#region USING...
using System;
using System.Collections.Generic;
using System.Data;

using Wrench_Utilities;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using static Wrench_Shared.CEnumerator;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_DataContract.ChangeManagement;
using System.Linq;
#endregion

namespace PelvaNix
{
    /// <summary>
    /// Change Mgmt
    /// </summary>
    public partial class CChangeManagement
    {
        #region VALIDATE FUNCTIONS...
        /// <summary>
        /// This function will validate data save or modified a Change Request.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode ValidateUpdateCR(Wrench_DataContract.ChangeManagement.CR oChangeRequest)
        {
            // Starts as UNKNOWN_ERROR and is only set to SUCCESS at the end when no check cleared
            // bVerify, so every early return reports failure.
            Wrench_Shared.CEnumerator.ReturnCode eRetVal = Wrench_Shared.CEnumerator.ReturnCode.UNKNOWN_ERROR;
            // Assigned once from GetStatus_CR and then only read. The DRAFT and TO_BE_SUBMITTED
            // branches for objects, requests and header edits all compare against this one stored
            // status, not against anything in the incoming request.
            Wrench_Shared.CEnumerator.ChangeProposal.Status eRetStatus;
            // The diagnostics, database and tools helpers all receive the instance's moBaton by
            // reference. Messages they add land in the same collection that this method fills and
            // hands back to the caller.
            Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
            Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);
            // Created only in the custom properties block, and only after all object and request
            // checks have run.
            CCustomProperties oCustomProperties = null;
            DataRow dr = null;
            DataSet ds = null;
            // Holds the result of whichever lookup ran last: order existence parameters, the
            // project check, the object-in-project query or the document row. The document row it
            // holds feeds the revision and DOC_STATUS checks for the current object.
            DataSet oTempData = new DataSet();
            // Reused as the parameter set for nearly every GetFieldValue and GetRowCount call. It
            // also briefly holds the CR details query result near the start.
            DataSet oDataSet = null;
            // Receives the output argument of IsActiveUser. Only the boolean result of that call
            // decides whether a message is added.
            DataSet msg = null;
            DataSet dsCustomProperties = null;
            // Used only in the catch block, to pass the exception text to the general error
            // message.
            List<String> olstBeFormat = null;
            // Shared format list, rebuilt before each use. It carries SQL arguments for GetSQL in
            // some places and message arguments such as a field name in others.
            List<String> olstBeFormat1 = null;
            // Filled by ValidateInputData. It is copied into the baton only when that validation
            // fails.
            List<CMessage> oReturnMessages = new List<CMessage>();
            // The -1 defaults mean "not loaded". Most of these are reused across loop iterations,
            // so a value from an earlier object, request or attachment can carry into a later
            // check unless it is reassigned.
            int iCRId = -1;
            // Loop bound for the requests of the current object, copied from its request list
            // count.
            int iReqCount = -1;
            // Object count read from cRObjects before it is copied into iObjectCount, which bounds
            // the loop.
            int iObjCount = -1;
            // Attachment count of the current request. It is reassigned for each request that has
            // attachments.
            int iAttCount = -1;
            // Receives GENO_KEY from GENEALOGY and is written as OBJECT_ID of the custom
            // properties main row. It starts at 0, so a failed lookup leaves 0 in that row.
            int iiObjType = 0;
            // Comment count of the current request. It bounds the comment loop.
            int iCmtCount = -1;
            // First the CR creator. Object removal and update lookups overwrite it with
            // CR_OBJECTS.CREATED_BY, and attachment removal overwrites it with LAST_EDITED_BY, so
            // each ownership check reads whatever was written last.
            int iOwner = -1;
            // Parsed from the current object's OBJECT_ID. It keys the CR_OBJECTS, DOC_INFO and
            // project lookups.
            int iObjId = -1;
            // Parsed from the current object's OBJECT_TYPE. A value of 0 also selects the revision
            // and document block for the object.
            int iObjType = -1;
            // Raw request count of the current object, copied unchanged into iReqCount.
            int iRequestCount = -1;
            // Author of the most recent comment read for an update or removal, compared with the
            // caller's user id.
            int iComment = -1;
            // Loop bound for cRObjects, equal to the list count.
            int iObjectCount = -1;
            // REQUEST_BY of the last request that was read. It is only set by the remove and
            // update request branches, but the attachment and new-comment checks read it for any
            // request.
            int iRequester = -1;
            // Starts as the stored ORDER_ID of the CR. It becomes the requested ORDER_ID once that
            // project passes both checks, and it gates the object-in-project query for inserted
            // objects.
            int iPrjProject = -1;
            // PROJECT_MANDATORY_FOR_CR. If the config read fails it stays -1, which is not 1, so
            // the mandatory-project rule cannot fire and the not-in-project message uses its
            // non-mandatory wording.
            int iConfigValue = -1;
            // REQUEST_STATUS of the request being removed or updated. Any value other than 0 ends
            // validation at once.
            int iRequestStatus = -1;
            // COMMENT_TYPE of the comment being removed or updated, compared with
            // CommentTypes.DISPOSITION.
            int iCommentType = -1;
            // Project id of the document, read from DOC_INFO. It stays 0 when the lookup fails or
            // does not run.
            int iMtrFileNoValue = 0;
            // Cause code of the current request. TryParse writes 0 for a null or empty value, and
            // that skips the CAUSE_CODE_MSTR lookup. For example, null becomes "" and then 0,
            // while 7 is looked up.
            int CauseCodeId = -1;
            // Series id taken from NEXT_LCS_REV_SERIES_ID, then possibly overwritten by the
            // ORDER_LCS or LIFECYCLE_STATUS_MASTER lookup. It keeps its value from one object to
            // the next when it is not reassigned.
            int iREVSeriesid = 0;
            // Holds IS_LCS_USER_REV_NO_OVERRIDEN parsed as an int. When the value is 1, the user
            // revision index check against the series is skipped.
            int iChkHistULTflag = 0;
            // Collects the overall outcome. Most checks only clear this flag and keep going, so
            // the caller gets every validation message in one pass instead of only the first.
            bool bVerify = true;

            // Every check below runs inside this try. An exception anywhere, such as a failed
            // Convert.ToInt32 or a missing custom property table, skips the remaining checks and
            // becomes a single general error message.
            try
            {
                // Runs diagnostics before any validation work begins.
                oDiag.WrenchDiagnosis();

                //perform the validations data availability in the required fields 
                if (!oTools.ValidateInputData(oChangeRequest, ref oReturnMessages))
                {
                    // If required fields are missing, the field-level messages are copied to the
                    // baton and the method returns at once. No database checks run on incomplete
                    // input.
                    if (oReturnMessages != null && oReturnMessages.Count > 0)
                    {
                        // AddRange copies the field-level messages as they are, with no
                        // validation-failed wrapping, unlike the messages built with CMsgManager
                        // below.
                        moBaton.Messages.AddRange(oReturnMessages);
                    }
                    // eRetVal is still UNKNOWN_ERROR here. The finally block still runs on this
                    // early return.
                    return eRetVal;
                }
                // All database checks that follow use this CDBManager instance, which is built on
                // the same baton.
                oDBManager = new CDBManager(ref moBaton);

                // Convert.ToInt32 throws on a value that cannot be converted. The catch block
                // turns that into a general error message.
                iCRId = Convert.ToInt32(oChangeRequest.cRHeader.CR_ID);

                olstBeFormat1 = new List<string>();
                // The CR id is the only format argument for GET_CR_DETAILS_FOR_VALIDATIONS.
                olstBeFormat1.Add(iCRId.ToString());

                // The query result is read only for CREATED_BY and ORDER_ID from the first row.
                oDataSet = oDBManager.GetData(CSQLManager.GetSQL(Modules.ChangeManagement, ChangeManagement.GET_CR_DETAILS_FOR_VALIDATIONS, olstBeFormat1), false);

                // If the CR does not exist, a message is added but validation continues. iOwner
                // and iPrjProject then stay -1, so the owner checks below treat the caller as a
                // non-owner unless the login is ADMIN.
                if (oDataSet == null || oDataSet.Tables.Count == 0 || oDataSet.Tables[0].Rows.Count == 0)
                {
                    // The message is added with the ValidationFailed type both in the GetMessage
                    // call and as the last argument of Add, the same pattern used by most messages
                    // here.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ChangeManagement, ChangeManagement.CHANGE_INVALID_CR_DTLS, null,
                                                                (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                                -1, null, (short)CEnumerator.MessageType.ValidationFailed);

                    // Validation keeps going after this, so a request for an unknown CR can still
                    // collect status, security and object messages.
                    bVerify = false;
                }
                else
                {
                    // TryParse leaves 0 in the out variable when the column is empty or DBNull.
                    // For ORDER_ID, 0 counts as "no project" in the mandatory-project check below.
                    int.TryParse(oDataSet.Tables[0].Rows[0]["CREATED_BY"].ToString(), out iOwner);
                    int.TryParse(oDataSet.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iPrjProject);
                }

                // The stored status decides which edits are allowed. Most remove and update rules
                // below depend on whether the CR is DRAFT.
                eRetStatus = GetStatus_CR(iCRId);

                // Only DRAFT or TO_BE_SUBMITTED CRs can be edited at all.
                if (eRetStatus != CEnumerator.ChangeProposal.Status.DRAFT && eRetStatus != CEnumerator.ChangeProposal.Status.TO_BE_SUBMITTED)
                {
                    // This message does not stop validation. Later status-dependent branches still
                    // run against the same non-editable status and may add more messages.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ChangeManagement, ChangeManagement.CHANGE_CR_NOT_IN_DRFTORREJCT, null,
                                                (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                -1, null, (short)CEnumerator.MessageType.ValidationFailed);

                    bVerify = false;
                }

                // Checks the Pand_DOR right on this CR for the login name. Removal branches below
                // check the separate PAND right.
                CSecurity oSecurity1 = new CSecurity(ref moBaton);
                // A result of 0 from CheckSecurity means no permission. No message is added here,
                // so any message must come from CheckSecurity itself.
                if (oSecurity1.CheckSecurity(CEnumerator.Objects.ChgMgmt, iCRId, CEnumerator.ChangeProposal.Security.Pand_DOR, moBaton.msLoginName) == 0)
                {
                    // No message is added here, and validation continues.
                    bVerify = false;
                }

                // Operation-level permission for EDITCR. Like the security check above, this
                // clears the flag without adding a message of its own.
                if (!CanUserDoThisOperation(iCRId, moBaton.iUserId, CEnumerator.ChangeProposal.Operations.EDITCR))
                {
                    // A false result only clears bVerify. Later checks still run and may add their
                    // own messages.
                    bVerify = false;
                }

                // While the CR is DRAFT, only the creator or the ADMIN login may change header
                // fields. The login name is upper-cased, so "admin" in any case matches.
                if (eRetStatus == CEnumerator.ChangeProposal.Status.DRAFT
                     && iOwner != moBaton.iUserId && !moBaton.msLoginName.ToUpper().Equals("ADMIN"))
                {

                    // A non-null value in any of these four header fields counts as an attempted
                    // header edit. This rule returns immediately instead of collecting further
                    // messages.
                    if (oChangeRequest.cRHeader.REMARKS != null || 
                        oChangeRequest.cRHeader.EXPECTED_COMP_DATE != null || 
                        oChangeRequest.cRHeader.ORDER_ID != null || 
                        oChangeRequest.cRHeader.CR_CATEGORY != null)
                    {
                        // The header rule runs only in DRAFT. For example, a non-owner who sends
                        // REMARKS on a TO_BE_SUBMITTED CR does not reach this message.
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ChangeManagement, ChangeManagement.CHANGE_USER_IS_NOT_CR_OWNER, null,
                                                (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                -1, null, (short)CEnumerator.MessageType.ValidationFailed);

                        bVerify = false;
                        // Returning here skips the config read, project check, object loop and
                        // custom properties. The caller sees only the messages added so far.
                        return eRetVal;
                    }
                }

                // Reads the PROJECT_MANDATORY_FOR_CR setting. A value of 1 makes a linked project
                // required, and it also picks which message is shown for an object that is not in
                // the project.
                if (oDBManager.GetFieldValue<int>("CONFIG_CR", "PROJECT_MANDATORY_FOR_CR", ref iConfigValue, null) != CEnumerator.ReturnCode.SUCCESS)
                {
                    // This message is added and validation continues with iConfigValue still at
                    // -1.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CRRequestParent, CRRequestParent.CR_FETCH_CONFIG_FAIL, null,
                                                (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                -1, null, (short)CEnumerator.MessageType.ValidationFailed);

                    bVerify = false;
                }


                // int.MinValue is treated as "not supplied", the same as null. Any other value
                // must be an existing ORDER_MASTER row.
                if (oChangeRequest.cRHeader.ORDER_ID != null && oChangeRequest.cRHeader.ORDER_ID != int.MinValue)
                {
                    // A fresh parameter set holds only ORDER_ID, so the row count counts
                    // ORDER_MASTER rows for the requested project.
                    oTempData = new DataSet();
                    CSQLManager.MakeParm(ref oTempData, "ORDER_ID", CEnumerator.DBManager.DataTypes.Int,
                                                                                    oChangeRequest.cRHeader.ORDER_ID.ToString());
                    // GetRowCount is keyed on ORDER_ID. A count of 0 means the project id does not
                    // exist.
                    if (oDBManager.GetRowCount("ORDER_MASTER", "ORDER_ID", oTempData) == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.AircraftProject, AircraftProjectParent.PRJ_FETCH_PRJ_NOT_FOUND, null,
                                                                (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                                -1, null, (short)CEnumerator.MessageType.ValidationFailed);

                        bVerify = false;
                    }
                    else
                    {
                        oTempData = new DataSet();
                        olstBeFormat1 = new List<string>();
                        olstBeFormat1.Add(iCRId.ToString());
                        // Format arguments are the CR id first and the requested order id second,
                        // for CHANGE_CR_CHECK_PROJECT.
                        olstBeFormat1.Add(oChangeRequest.cRHeader.ORDER_ID.ToString());
                        // Any row returned means the project is already taken, relative to this
                        // CR. Finding one is a validation failure, not a success.
                        oTempData = oDBManager.GetData(CSQLManager.GetSQL(Modules.ChangeManagement, ChangeManagement.CHANGE_CR_CHECK_PROJECT, olstBeFormat1), false);

                        // Any table with at least one row triggers the message. A null result or
                        // an empty table lets the requested project through.
                        if (oTempData != null && oTempData.Tables.Count > 0 && oTempData.Tables[0].Rows.Count > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ChangeManagement, ChangeManagement.CR_PROJECT_ALREADY_EXISTS, null,
                                                                (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                                -1, null, (short)CEnumerator.MessageType.ValidationFailed);

                            bVerify = false;
                        }
                        else
                        {
                            // From here on, the project checks use the newly requested project
                            // instead of the stored one.
                            iPrjProject = oChangeRequest.cRHeader.ORDER_ID.Value;
                        }
                    }
                }
                else if (iConfigValue == 1 && iPrjProject < 1)
                {
                    // Example: PROJECT_MANDATORY_FOR_CR is 1, the stored ORDER_ID parsed to 0 (or
                    // the CR was not found, leaving -1), and the request sends ORDER_ID null or
                    // int.MinValue, so this message is added.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ChangeManagement, ChangeManagement.AIRCRAFT_MNDTR_CR, null,
                                                                (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                                -1, null, (short)CEnumerator.MessageType.ValidationFailed);

                    bVerify = false;
                }

                #region CHANGE OBJECTS BLOCK...
                // Change Request Object Count validations
                if (oChangeRequest.cRObjects != null && oChangeRequest.cRObjects.Count > 0)
                {
                    // Count() on a list with a Count property just returns the same number, and
                    // the TryParse that follows copies it unchanged.
                    iObjCount = oChangeRequest.cRObjects.Count();
                    int.TryParse(iObjCount.ToString(), out iObjectCount);

                    // Objects are checked in list order. Locals such as iOwner, iObjType and
                    // iREVSeriesid may keep values from the previous object.
                    for (int iOblCnt = 0; iOblCnt < iObjectCount; iOblCnt++)
                    {
                        // Every object must carry an operation code. A missing one stops
                        // validation at once, because the later branches depend on it.
                        if (oChangeRequest.cRObjects[iOblCnt].cRObjectDetails == null ||
                            oChangeRequest.cRObjects[iOblCnt].cRObjectDetails.OPERATION_ID == null)
                        {
                            // A missing operation on any object stops validation, even if earlier
                            // objects already produced messages.
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.AircraftProject, AircraftProject.OPERATION_INVALID, null,
                                                                (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                                -1, null, (short)CEnumerator.MessageType.ValidationFailed);

                            bVerify = false;
                            return eRetVal;
                        }

                        //OPERATION_ID = 0 : INSERT
                        //OPERATION_ID = 1 : UPDATE
                        //OPERATION_ID = 2 : REMOVE

                        if (oChangeRequest.cRObjects[iOblCnt].cRObjectDetails.OPERATION_ID == 2)
                        {
                            // A new CSecurity is built for each removed object, so the PAND check
                            // runs once per removal.
                            CSecurity oSecurity2 = new CSecurity(ref moBaton);
                            // Removing an object needs the PAND right on the CR.
                            if (oSecurity2.CheckSecurity(CEnumerator.Objects.ChgMgmt, iCRId, CEnumerator.ChangeProposal.Security.PAND, moBaton.msLoginName) == 0)
                            {
                                // As with the header security check, no message is added here.
                                bVerify = false;
                            }

                            // Objects can be removed only while the CR is DRAFT.
                            if (eRetStatus != CEnumerator.ChangeProposal.Status.DRAFT)
                            {

                                // This message does not end validation. The ownership lookup is
                                // skipped in this branch and the loop moves to the next object.
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ChangeManagement, ChangeManagement.CHANGE_NOT_REMOVE_CR_OBJECTS, null,
                                                    (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                    -1, null, (short)CEnumerator.MessageType.ValidationFailed);
                                bVerify = false;
                            }
                            else
                            {
                                // TryParse leaves 0 when OBJECT_ID or OBJECT_TYPE is null, because
                                // the nullable renders as an empty string.
                                int.TryParse(oChangeRequest.cRObjects[iOblCnt].cRObjectDetails.OBJECT_ID.ToString(), out iObjId);
                                int.TryParse(oChangeRequest.cRObjects[iOblCnt].cRObjectDetails.OBJECT_TYPE.ToString(), out iObjType);

                                // Each lookup builds a new parameter set, so only CR_ID, OBJECT_ID
                                // and OBJECT_TYPE are passed for this CR_OBJECTS read.
                                oDataSet = new DataSet();

                                CSQLManager.MakeParm(ref oDataSet, "CR_ID", CEnumerator.DBManager.DataTypes.Int, iCRId.ToString());
                                CSQLManager.MakeParm(ref oDataSet, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Int, iObjId.ToString());
                                CSQLManager.MakeParm(ref oDataSet, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Int, iObjType.ToString());


                                // This overwrites iOwner, the CR creator read earlier, with the
                                // creator of the object row. Later checks that read iOwner see the
                                // value from the most recent object.
                                if (oDBManager.GetFieldValue<int>("CR_OBJECTS", "CREATED_BY", ref iOwner, oDataSet) != CEnumerator.ReturnCode.SUCCESS)
                                {
                                    // A failed lookup adds this message but does not return, and
                                    // the non-owner branch below is not evaluated.
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ChangeManagement, ChangeManagement.CHANGE_CR_FETCH_INVALID_OBJ_DTLS, null,
                                                                (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                                -1, null, (short)CEnumerator.MessageType.ValidationFailed);

                                    bVerify = false;
                                }
                                else if (iOwner != moBaton.iUserId && moBaton.msLoginName.ToUpper() != "ADMIN")
                                {

                                    // Example: CR_OBJECTS.CREATED_BY is 12, the caller's user id
                                    // is 15 and the login is not ADMIN, so this message is added
                                    // and the method returns.
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ChangeManagement, ChangeManagement.CHANGE_NOT_OWN_CR_OBJECTS, null,
                                               (short)CEnumerator.MessageType.ValidationFailed), -1,
                                               -1, null, (short)CEnumerator.MessageType.ValidationFailed);

                                    bVerify = false;

                                    // This return skips the remaining objects and custom
                                    // properties.
                                    return eRetVal;
                                }
                            }

                            // A removed object gets no revision, document or request checks.
                            continue;
                        }
                        else if (oChangeRequest.cRObjects[iOblCnt].cRObjectDetails.OPERATION_ID == 0)
                        {

                            // The insert path parses the same two fields as the removal path. A
                            // null becomes 0.
                            int.TryParse(oChangeRequest.cRObjects[iOblCnt].cRObjectDetails.OBJECT_ID.ToString(), out iObjId);
                            int.TryParse(oChangeRequest.cRObjects[iOblCnt].cRObjectDetails.OBJECT_TYPE.ToString(), out iObjType);

                            oDataSet = new DataSet();

                            // These are the same three keys the removal path uses, now to check
                            // whether this object is already linked.
                            CSQLManager.MakeParm(ref oDataSet, "CR_ID", CEnumerator.DBManager.DataTypes.Int, iCRId.ToString());
                            CSQLManager.MakeParm(ref oDataSet, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Int, iObjId.ToString());
                            CSQLManager.MakeParm(ref oDataSet, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Int, iObjType.ToString());


                            // Rejects adding an object already linked to this CR. The parameters
                            // include CR_ID, OBJECT_ID and OBJECT_TYPE.
                            if (oDBManager.GetRowCount("CR_OBJECTS", "OBJECT_ID", oDataSet) > 0)
                            {

                                // The duplicate message does not stop the CanObjectCreateCR check
                                // below, so one object can produce both messages.
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ChangeManagement, ChangeManagement.CHANGE_CR_ADD_OBJECT_ALREADY, null,
                                                            (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                            -1, null, (short)CEnumerator.MessageType.ValidationFailed);
                                bVerify = false;

                            }

                            // CanObjectCreateCR is expected to add its own message when it
                            // refuses.
                            if (!CanObjectCreateCR(iObjId, iObjType))
                            {
                                // This runs for every inserted object, whether or not the
                                // duplicate check above failed.
                                bVerify = false;
                            }

                            // Project membership is checked only when a project is known, either
                            // from the request or from the stored CR.
                            if (iPrjProject > 0)
                            {
                                oTempData = new DataSet();
                                olstBeFormat1 = new List<string>();
                                olstBeFormat1.Add(iObjId.ToString());
                                // The format arguments are the object id first and the project id
                                // second.
                                olstBeFormat1.Add(iPrjProject.ToString());

                                // SQL id 17 is called with the object id and the project id.
                                oTempData = oDBManager.GetData(CSQLManager.GetSQL(Modules.ChangeManagement, 17, olstBeFormat1), false);

                                // A missing result table is reported as "document not found". A
                                // table with no rows is reported as "not in project".
                                if (oTempData == null || oTempData.Tables.Count == 0)
                                {
                                    // A null result or a result with no tables is reported as a
                                    // missing document.
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Document, DocumentParent.DOCUMENT_NOT_FOUND, null,
                                                            (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                            -1, null, (short)CEnumerator.MessageType.ValidationFailed);

                                    bVerify = false;
                                }
                                else if (oTempData.Tables[0].Rows.Count == 0)
                                {
                                    // The wording depends on whether the configuration makes the
                                    // project mandatory. The "Prevalidatecp" tag goes in the
                                    // message's second argument, where other calls pass -1.
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ChangeManagement, iConfigValue == 1 ? ChangeManagement.CHANGE_INVALID_CP_OBJ : ChangeManagement.CHANGE_INVALID_PRJ_OBJ, null,
                                                            (short)CEnumerator.MessageType.ValidationFailed), "Prevalidatecp",
                                                            -1, -1, null, 1, null, CEnumerator.MessageType.ValidationFailed);

                                    // Unlike the other messages, this one uses the longer Add
                                    // overload with the "Prevalidatecp" tag.
                                    bVerify = false;
                                }

                            }
                        }
                        else if (oChangeRequest.cRObjects[iOblCnt].cRObjectDetails.OPERATION_ID == 1)
                        {
                            // The update path parses the same two fields as the insert path. A
                            // null becomes 0.
                            int.TryParse(oChangeRequest.cRObjects[iOblCnt].cRObjectDetails.OBJECT_ID.ToString(), out iObjId);
                            int.TryParse(oChangeRequest.cRObjects[iOblCnt].cRObjectDetails.OBJECT_TYPE.ToString(), out iObjType);

                            // An update that includes a new request (operation 0) is checked like
                            // a new object: CanObjectCreateCR also gets the CR id. Any other
                            // update checks ownership instead.
                            if (oChangeRequest.cRObjects[iOblCnt].cRObjectChangeRequests != null && oChangeRequest.cRObjects[iOblCnt].cRObjectChangeRequests.Count > 0
                                && oChangeRequest.cRObjects[iOblCnt].cRObjectChangeRequests.Where(X => X.cRRequestDetails.OPERATION_ID == 0).ToList().Count > 0)
                            {
                                // This overload also receives the CR id, unlike the two-argument
                                // call in the insert path.
                                if (!CanObjectCreateCR(iObjId, iObjType, iCRId))
                                {
                                    // This branch skips the CR_OBJECTS ownership lookup entirely.
                                    bVerify = false;
                                }
                            }
                            else
                            {
                                oDataSet = new DataSet();

                                CSQLManager.MakeParm(ref oDataSet, "CR_ID", CEnumerator.DBManager.DataTypes.Int, iCRId.ToString());
                                CSQLManager.MakeParm(ref oDataSet, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Int, iObjId.ToString());
                                // Same three keys as the insert and removal lookups, here reading
                                // the object creator.
                                CSQLManager.MakeParm(ref oDataSet, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Int, iObjType.ToString());

                                // If the lookup fails, iOwner keeps its earlier value, yet the
                                // owner check below still runs with it.
                                if (oDBManager.GetFieldValue<int>("CR_OBJECTS", "CREATED_BY", ref iOwner, oDataSet) != CEnumerator.ReturnCode.SUCCESS)
                                {

                                    // The message is added but the status and owner checks still
                                    // run, using whatever iOwner held before.
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ChangeManagement, ChangeManagement.CHANGE_CR_FETCH_INVALID_OBJ_DTLS, null,
                                                                (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                                -1, null, (short)CEnumerator.MessageType.ValidationFailed);
                                    bVerify = false;
                                }

                                // An update with no request list is treated like a removal: it
                                // needs DRAFT status and an owner or ADMIN caller.
                                if (oChangeRequest.cRObjects[iOblCnt].cRObjectChangeRequests == null)
                                {
                                    // The check below applies only when the request list is null.
                                    // An empty but non-null list skips both the status and the
                                    // ownership rules.
                                    if (eRetStatus != CEnumerator.ChangeProposal.Status.DRAFT)
                                    {
                                        // The message is shared with object removal.
                                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ChangeManagement, ChangeManagement.CHANGE_NOT_REMOVE_CR_OBJECTS, null,
                                                                (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                                -1, null, (short)CEnumerator.MessageType.ValidationFailed);
                                        bVerify = false;
                                    }
                                    else if (eRetStatus == CEnumerator.ChangeProposal.Status.DRAFT
                                            && iOwner != moBaton.iUserId && !moBaton.msLoginName.ToUpper().Equals("ADMIN"))
                                    {

                                        // Example: a DRAFT CR, object CREATED_BY 12, caller 15,
                                        // login not ADMIN, so this message is added and the method
                                        // returns at once.
                                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ChangeManagement, ChangeManagement.CHANGE_USER_IS_NOT_CR_OWNER, null,
                                                                (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                                -1, null, (short)CEnumerator.MessageType.ValidationFailed);

                                        bVerify = false;

                                        return eRetVal;
                                    }
                                }
                            }
                        }

                        // Revision and lifecycle checks apply only when OBJECT_TYPE parses to 0. A
                        // null type also parses to 0. For a removed object, continue above skips
                        // this block.
                        if (iObjType == 0)
                        {
                            // ToString() on a null nullable gives an empty string, so this block
                            // runs only when the override flag is supplied.
                            if (oChangeRequest.cRObjects[iOblCnt].cRObjectDetails.IS_LCS_USER_REV_NO_OVERRIDEN.ToString().Length > 0)
                            {
                                // With the override flag 0, at least a next LCS revision series or
                                // a user revision index other than -1 must be supplied.
                                if (oChangeRequest.cRObjects[iOblCnt].cRObjectDetails.IS_LCS_USER_REV_NO_OVERRIDEN.ToString().Equals("0") && oChangeRequest.cRObjects[iOblCnt].cRObjectDetails.NEXT_LCS_REV_SERIES_ID.ToString().Length == 0 && oChangeRequest.cRObjects[iOblCnt].cRObjectDetails.NEXT_USER_REV_NO_INDEX.ToString().Equals("-1"))
                                {
                                    // Example: flag "0", NEXT_LCS_REV_SERIES_ID null (renders ""),
                                    // and NEXT_USER_REV_NO_INDEX -1, so nothing names the next
                                    // revision and this message is added.
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ChangeManagement, ChangeManagement.CHANGE_INVALID_NEW_DOC_REVNO, null,
                                                                (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                                -1, null, (short)CEnumerator.MessageType.ValidationFailed);
                                    bVerify = false;
                                }
                                else if (oChangeRequest.cRObjects[iOblCnt].cRObjectDetails.IS_LCS_USER_REV_NO_OVERRIDEN.ToString().Equals("1") && oChangeRequest.cRObjects[iOblCnt].cRObjectDetails.NEXT_LCS_REV_SERIES_ID != null && oChangeRequest.cRObjects[iOblCnt].cRObjectDetails.NEXT_LCS_REV_SERIES_ID.ToString().Length > 0 && !oChangeRequest.cRObjects[iOblCnt].cRObjectDetails.NEXT_USER_REV_NO_INDEX.ToString().Equals("-1"))
                                {
                                    // Example: flag "1" with series "8" and index "2" is rejected.
                                    // With the override set, both a series and a user index may
                                    // not be supplied together.
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ChangeManagement, ChangeManagement.CHANGE_INVALID_NEW_DOC_REVNO, null,
                                                                (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                                -1, null, (short)CEnumerator.MessageType.ValidationFailed);
                                    bVerify = false;
                                }

                                // iREVSeriesid stays 0 when NEXT_LCS_REV_SERIES_ID is empty, and
                                // that skips the series lookup below.
                                int.TryParse(oChangeRequest.cRObjects[iOblCnt].cRObjectDetails.NEXT_LCS_REV_SERIES_ID.ToString(), out iREVSeriesid);

                                // The lookup below is also gated by the comparison with " -1".
                                if (iREVSeriesid != 0)
                                {
                                    // This compares with " -1" (leading space), while the check
                                    // above compares with "-1". A plain "-1" index does not match
                                    // here.
                                    if (oChangeRequest.cRObjects[iOblCnt].cRObjectDetails.NEXT_USER_REV_NO_INDEX.ToString().Equals(" -1"))
                                    {
                                        oDataSet = new DataSet();

                                        // The series id and the index string together identify one
                                        // row in REV_SERIES_DTL_MSTR. A count of 0 means the index
                                        // is not part of the series.
                                        CSQLManager.MakeParm(ref oDataSet, "REV_SERIES_ID", CEnumerator.DBManager.DataTypes.Int, iREVSeriesid.ToString());
                                        CSQLManager.MakeParm(ref oDataSet, "INTERNAL_REV_NO", CEnumerator.DBManager.DataTypes.String, oChangeRequest.cRObjects[iOblCnt].cRObjectDetails.NEXT_USER_REV_NO_INDEX.ToString());

                                        if (oDBManager.GetRowCount("REV_SERIES_DTL_MSTR", "INTERNAL_REV_NO", oDataSet) == 0)
                                        {

                                            olstBeFormat1 = new List<string>();
                                            olstBeFormat1.Add("next revision index");
                                            // The message is parameterised with the field name
                                            // "next revision index".
                                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ChangeManagement, ChangeManagement.GEN_INVALID_FIELD_MSG, olstBeFormat1,
                                                                    (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                                    -1, null, (short)CEnumerator.MessageType.ValidationFailed);

                                            bVerify = false;
                                        }
                                    }
                                }


                                // When a next LCS code and a user index are both given, the
                                // revision series is resolved from the project's LCS mapping, or
                                // failing that from the global lifecycle master.
                                if (oChangeRequest.cRObjects[iOblCnt].cRObjectDetails.NEXT_LCS_CODE != null && oChangeRequest.cRObjects[iOblCnt].cRObjectDetails.NEXT_LCS_CODE.ToString().Trim().Length != 0 && oChangeRequest.cRObjects[iOblCnt].cRObjectDetails.NEXT_USER_REV_NO_INDEX.ToString().Length > 0 && !oChangeRequest.cRObjects[iOblCnt].cRObjectDetails.NEXT_USER_REV_NO_INDEX.ToString().Equals(" -1"))
                                {
                                    oDataSet = new DataSet();

                                    // DOC_INFO is read by IDOC_ID to find the project (ORDER_ID)
                                    // the document belongs to.
                                    CSQLManager.MakeParm(ref oDataSet, "IDOC_ID", CEnumerator.DBManager.DataTypes.Int, iObjId.ToString());

                                    // Only UNKNOWN_ERROR counts as a failure here. Other
                                    // non-success codes leave iMtrFileNoValue at its previous
                                    // value.
                                    if (oDBManager.GetFieldValue<int>("DOC_INFO", "ORDER_ID", ref iMtrFileNoValue, oDataSet) == CEnumerator.ReturnCode.UNKNOWN_ERROR)
                                    {
                                        // The message is added and the series lookup below still
                                        // runs, with iMtrFileNoValue left at its previous value.
                                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.AircraftProject, AircraftProject.PRJ_FETCH_PRJ_DOC_NOT_FOUND, null,
                                                                    (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                                    -1, null, (short)CEnumerator.MessageType.ValidationFailed);

                                        bVerify = false;
                                    }

                                    // A new parameter set is started so the DOC_INFO key does not
                                    // enter the ORDER_LCS lookup.
                                    oDataSet = new DataSet();

                                    // The trimmed code is used for both series lookups. The
                                    // existence check further down uses the untrimmed value.
                                    string sNextLCS = oChangeRequest.cRObjects[iOblCnt].cRObjectDetails.NEXT_LCS_CODE.ToString().Trim();
                                    CSQLManager.MakeParm(ref oDataSet, "STATUS_CODE", CEnumerator.DBManager.DataTypes.String, sNextLCS);

                                    bool blReturn = false;

                                    // The project-specific LCS series is tried first. Its result
                                    // overwrites iREVSeriesid.
                                    if (iObjId > 0)
                                    {
                                        // ORDER_ID is added to the same set as STATUS_CODE, so
                                        // ORDER_LCS is matched on both the project and the status
                                        // code.
                                        CSQLManager.MakeParm(ref oDataSet, "ORDER_ID", CEnumerator.DBManager.DataTypes.Int, iMtrFileNoValue.ToString());

                                        if (oDBManager.GetFieldValue<int>("ORDER_LCS", "REV_SERIES_ID", ref iREVSeriesid, oDataSet) == CEnumerator.ReturnCode.SUCCESS)
                                        {
                                            // A successful project lookup skips the global
                                            // fallback below.
                                            blReturn = true;
                                        }
                                    }

                                    if (blReturn == false)
                                    {
                                        // The fallback uses a new parameter set with STATUS_CODE
                                        // only, dropping ORDER_ID.
                                        oDataSet = new DataSet();

                                        CSQLManager.MakeParm(ref oDataSet, "STATUS_CODE", CEnumerator.DBManager.DataTypes.String, sNextLCS);
                                        // Fallback to the global series for the status code. The
                                        // return value is not checked, so iREVSeriesid keeps its
                                        // value if this lookup fails too.
                                        oDBManager.GetFieldValue<int>("LIFECYCLE_STATUS_MASTER", "REV_SERIES_ID", ref iREVSeriesid, oDataSet);
                                    }
                                }
                            }


                            // The next LCS code is compared untrimmed here, while the lookup above
                            // trims it. A code with padding can pass above yet fail here.
                            if (oChangeRequest.cRObjects[iOblCnt].cRObjectDetails.NEXT_LCS_CODE != null && oChangeRequest.cRObjects[iOblCnt].cRObjectDetails.NEXT_LCS_CODE.ToString().Length > 0)
                            {

                                // The untrimmed code is passed as the STATUS_CODE parameter.
                                oDataSet = new DataSet();
                                CSQLManager.MakeParm(ref oDataSet, "STATUS_CODE", CEnumerator.DBManager.DataTypes.String, oChangeRequest.cRObjects[iOblCnt].cRObjectDetails.NEXT_LCS_CODE.ToString());

                                if (oDBManager.GetRowCount("LIFECYCLE_STATUS_MASTER", "STATUS_CODE", oDataSet) == 0)
                                {
                                    // The message is parameterised with the field name "next LCS
                                    // code".
                                    olstBeFormat1 = new List<string>();
                                    olstBeFormat1.Add("next LCS code");
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ChangeManagement, ChangeManagement.GEN_INVALID_FIELD_MSG, olstBeFormat1,
                                                                (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                                -1, null, (short)CEnumerator.MessageType.ValidationFailed);

                                    bVerify = false;
                                }
                            }

                            oTempData = new DataSet();
                            olstBeFormat1 = new List<string>();
                            // Document query 1 takes the object id as its single format argument.
                            // A null OBJECT_ID renders as an empty string here.
                            olstBeFormat1.Add(oChangeRequest.cRObjects[iOblCnt].cRObjectDetails.OBJECT_ID.ToString());
                            // Document query 1, narrowed to the revision and status columns that
                            // the checks below read.
                            oTempData = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Document, 1, olstBeFormat1), "REV_SERIES_ID,USER_REV_SERIES_ID,USER_REV_NO_INDEX,USER_REV_NO_VALUE,DOC_STATUS"), false);

                            // Without the document row, the revision and status checks cannot run,
                            // so this moves on to the next object. Its change requests are also
                            // skipped.
                            if (oTempData == null || oTempData.Tables.Count < 1 || oTempData.Tables[0].Rows.Count < 1)
                            {
                                // The format list names "document" for ChangeManagement message 3.
                                olstBeFormat1 = new List<string>();
                                olstBeFormat1.Add("document");
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ChangeManagement, 3, olstBeFormat1,
                                                                (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                                -1, null, (short)CEnumerator.MessageType.ValidationFailed);
                                bVerify = false;

                                continue;
                            }

                            // The revision index checks run only when a next internal index or a
                            // next user index is supplied.
                            if (oChangeRequest.cRObjects[iOblCnt].cRObjectDetails.NEXT_REV_NO_INDEX.ToString().Length > 0 || oChangeRequest.cRObjects[iOblCnt].cRObjectDetails.NEXT_USER_REV_NO_INDEX.ToString().Length > 0)
                            {
                                // The internal revision index must exist in the document's own
                                // revision series.
                                if (oTempData.Tables[0].Rows[0]["REV_SERIES_ID"].ToString().Length > 0 && oChangeRequest.cRObjects[iOblCnt].cRObjectDetails.NEXT_REV_NO_INDEX.ToString().Length > 0)
                                {
                                    oDataSet = new DataSet();

                                    // The series comes from the document row, not from the
                                    // request.
                                    CSQLManager.MakeParm(ref oDataSet, "REV_SERIES_ID", CEnumerator.DBManager.DataTypes.Int, oTempData.Tables[0].Rows[0]["REV_SERIES_ID"].ToString());
                                    CSQLManager.MakeParm(ref oDataSet, "INTERNAL_REV_NO", CEnumerator.DBManager.DataTypes.String, oChangeRequest.cRObjects[iOblCnt].cRObjectDetails.NEXT_REV_NO_INDEX.ToString());

                                    if (oDBManager.GetRowCount("REV_SERIES_DTL_MSTR", "INTERNAL_REV_NO", oDataSet) == 0)
                                    {
                                        olstBeFormat1 = new List<string>();
                                        olstBeFormat1.Add("next revision index");
                                        // The message is parameterised with the field name "next
                                        // revision index".
                                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ChangeManagement, ChangeManagement.GEN_INVALID_FIELD_MSG, olstBeFormat1,
                                                                (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                                -1, null, (short)CEnumerator.MessageType.ValidationFailed);

                                        bVerify = false;
                                    }
                                }

                                // A missing flag renders as "", TryParse yields 0, and the user
                                // index check below runs. Only a flag of 1 skips it.
                                int.TryParse(oChangeRequest.cRObjects[iOblCnt].cRObjectDetails.IS_LCS_USER_REV_NO_OVERRIDEN.ToString(), out iChkHistULTflag);

                                // The user revision index is looked up in the first series found
                                // in this order: the next LCS series if positive, then the
                                // document's user series, then its main series. This check is
                                // skipped when the override flag is 1.
                                if (oChangeRequest.cRObjects[iOblCnt].cRObjectDetails.NEXT_USER_REV_NO_INDEX.ToString().Length > 0 && !oChangeRequest.cRObjects[iOblCnt].cRObjectDetails.NEXT_USER_REV_NO_INDEX.ToString().Equals("-1") && iChkHistULTflag != 1)
                                {
                                    // The series is chosen in the branches below, then
                                    // INTERNAL_REV_NO is added to the same parameter set.
                                    oDataSet = new DataSet();

                                    // Convert.ToInt32 throws for non-numeric text. The catch turns
                                    // that into a general error for the whole validation.
                                    if (oChangeRequest.cRObjects[iOblCnt].cRObjectDetails.NEXT_LCS_REV_SERIES_ID.ToString().Length > 0 && Convert.ToInt32(oChangeRequest.cRObjects[iOblCnt].cRObjectDetails.NEXT_LCS_REV_SERIES_ID.ToString()) > 0)
                                    {
                                        // Example: NEXT_LCS_REV_SERIES_ID 12 passes the positive
                                        // test, so series 12 is searched for the user index.
                                        CSQLManager.MakeParm(ref oDataSet, "REV_SERIES_ID", CEnumerator.DBManager.DataTypes.Int, oChangeRequest.cRObjects[iOblCnt].cRObjectDetails.NEXT_LCS_REV_SERIES_ID.ToString());
                                    }
                                    else if (oTempData.Tables[0].Rows[0]["USER_REV_SERIES_ID"].ToString().Length > 0)
                                    {
                                        // Example: the request series is empty or not positive and
                                        // the document's USER_REV_SERIES_ID is 5, so series 5 is
                                        // used.
                                        CSQLManager.MakeParm(ref oDataSet, "REV_SERIES_ID", CEnumerator.DBManager.DataTypes.Int, oTempData.Tables[0].Rows[0]["USER_REV_SERIES_ID"].ToString());
                                    }
                                    else
                                    {
                                        // The last fallback passes the document's REV_SERIES_ID
                                        // typed as String, where the two branches above pass Int.
                                        CSQLManager.MakeParm(ref oDataSet, "REV_SERIES_ID", CEnumerator.DBManager.DataTypes.String, oTempData.Tables[0].Rows[0]["REV_SERIES_ID"].ToString());
                                    }

                                    CSQLManager.MakeParm(ref oDataSet, "INTERNAL_REV_NO", CEnumerator.DBManager.DataTypes.String, oChangeRequest.cRObjects[iOblCnt].cRObjectDetails.NEXT_USER_REV_NO_INDEX.ToString());

                                    if (oDBManager.GetRowCount("REV_SERIES_DTL_MSTR", "INTERNAL_REV_NO", oDataSet) == 0)
                                    {
                                        olstBeFormat1 = new List<string>();
                                        olstBeFormat1.Add("next LCS revision index");
                                        // The message is parameterised with the field name "next
                                        // LCS revision index".
                                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ChangeManagement, ChangeManagement.GEN_INVALID_FIELD_MSG, olstBeFormat1,
                                                                (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                                -1, null, (short)CEnumerator.MessageType.ValidationFailed);

                                        bVerify = false;
                                    }
                                }
                            }

                            olstBeFormat1 = new List<string>();
                            // Document query 235 also takes the object id as its single format
                            // argument.
                            olstBeFormat1.Add(oChangeRequest.cRObjects[iOblCnt].cRObjectDetails.OBJECT_ID.ToString());
                            ds = new DataSet();
                            // Document query 235 supplies ALLOW_MULT_DOC_REV. A user revision
                            // value is checked for duplicates only when the document does not
                            // allow multiple revisions.
                            ds = oDBManager.GetData(CSQLManager.GetSQL(Modules.Document, 235, olstBeFormat1), false);

                            // If query 235 returns no row, or ALLOW_MULT_DOC_REV is "1", the
                            // duplicate user revision checks below are skipped.
                            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0 && !ds.Tables[0].Rows[0]["ALLOW_MULT_DOC_REV"].ToString().Equals("1"))
                            {
                                // The duplicate check needs both a value and an index. If a value
                                // is given with an empty index, neither this branch nor the
                                // empty-value branch adds a message.
                                if (oChangeRequest.cRObjects[iOblCnt].cRObjectDetails.NEXT_USER_REV_NO_VALUE != null && oChangeRequest.cRObjects[iOblCnt].cRObjectDetails.NEXT_USER_REV_NO_VALUE.ToString().Length > 0 && oChangeRequest.cRObjects[iOblCnt].cRObjectDetails.NEXT_USER_REV_NO_INDEX != null && oChangeRequest.cRObjects[iOblCnt].cRObjectDetails.NEXT_USER_REV_NO_INDEX.ToString().Length > 0)
                                {
                                    // The duplicate check is passed to CDocument using the object
                                    // id and the proposed user revision value.
                                    CDocument oDocument = new CDocument(ref moBaton);
                                    // .Value throws if OBJECT_ID is null. That case was already
                                    // turned into 0 for the lookups above.
                                    if (oDocument.IsUserRevisionExits(oChangeRequest.cRObjects[iOblCnt].cRObjectDetails.OBJECT_ID.Value, oChangeRequest.cRObjects[iOblCnt].cRObjectDetails.NEXT_USER_REV_NO_VALUE))
                                    {
                                        // Message 209 of the Document module is added when
                                        // IsUserRevisionExits returns true.
                                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Document, 209, null,
                                                                (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                                -1, null, (short)CEnumerator.MessageType.ValidationFailed);
                                        bVerify = false;
                                    }
                                }
                                else if (oChangeRequest.cRObjects[iOblCnt].cRObjectDetails.NEXT_USER_REV_NO_VALUE != null && oChangeRequest.cRObjects[iOblCnt].cRObjectDetails.NEXT_USER_REV_NO_VALUE.ToString() == string.Empty)
                                {
                                    // Reached for a non-null NEXT_USER_REV_NO_VALUE that renders
                                    // as an empty string. Message 211 of the Document module is
                                    // added.
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Document, 211, null,
                                                                (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                                -1, null, (short)CEnumerator.MessageType.ValidationFailed);
                                    bVerify = false;
                                }
                            }

                            // The document must have DOC_STATUS 3 before it can be part of this
                            // change.
                            if (!oTempData.Tables[0].Rows[0]["DOC_STATUS"].ToString().Equals("3"))
                            {
                                // The status is compared as text, so any value that does not
                                // render exactly as "3", including DBNull, adds ChangeManagement
                                // message 19.
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ChangeManagement, 19, null,
                                                                (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                                -1, null, (short)CEnumerator.MessageType.ValidationFailed);
                                bVerify = false;
                            }
                        }

                        // Request checks run for every object that was not removed and did not hit
                        // the missing-document continue, whatever its OBJECT_TYPE.
                        if (oChangeRequest.cRObjects[iOblCnt].cRObjectChangeRequests != null && oChangeRequest.cRObjects[iOblCnt].cRObjectChangeRequests.Count > 0)
                        {
                            iRequestCount = oChangeRequest.cRObjects[iOblCnt].cRObjectChangeRequests.Count;
                            // Copies the count unchanged.
                            int.TryParse(iRequestCount.ToString(), out iReqCount);

                            // Requests are checked in list order, so iRequester and the other
                            // reused locals may hold values from the previous request.
                            for (int iReqCnt = 0; iReqCnt < iReqCount; iReqCnt++)
                            {
                                if (oChangeRequest.cRObjects[iOblCnt].cRObjectChangeRequests[iReqCnt].cRRequestDetails.OPERATION_ID == 2)
                                {
                                    // The PAND check repeats for each removed request. As
                                    // elsewhere, it adds no message of its own.
                                    CSecurity oSecurity3 = new CSecurity(ref moBaton);
                                    // Removing a request needs the PAND right, the same as
                                    // removing an object.
                                    if (oSecurity3.CheckSecurity(CEnumerator.Objects.ChgMgmt, iCRId, CEnumerator.ChangeProposal.Security.PAND, moBaton.msLoginName) == 0)
                                    {
                                        bVerify = false;
                                    }

                                    oDataSet = new DataSet();

                                    // REQUEST_ID alone keys the CR_REQUESTS lookup.
                                    CSQLManager.MakeParm(ref oDataSet, "REQUEST_ID", CEnumerator.DBManager.DataTypes.Int,
                                                                    oChangeRequest.cRObjects[iOblCnt].cRObjectChangeRequests[iReqCnt].cRRequestDetails.REQUEST_ID.ToString());

                                    // Only the requester or ADMIN may remove a request. iRequester
                                    // is also read later by the attachment and comment checks.
                                    if (oDBManager.GetFieldValue<int>("CR_REQUESTS", "REQUEST_BY", ref iRequester, oDataSet) != CEnumerator.ReturnCode.SUCCESS)
                                    {
                                        // The message is added and the status and REQUEST_STATUS
                                        // checks still run for this request.
                                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ChangeManagement, ChangeManagement.CHANGE_CR_REQ_DTLS_NOT_FOUND, null,
                                                                    (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                                    -1, null, (short)CEnumerator.MessageType.ValidationFailed);

                                        bVerify = false;
                                    }
                                    else if (iRequester != moBaton.iUserId && moBaton.msLoginName.ToUpper() != "ADMIN")
                                    {

                                        // Example: REQUEST_BY is 12, caller 15, login not ADMIN.
                                        // The message is added, but validation continues to the
                                        // status checks.
                                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ChangeManagement, ChangeManagement.AIRCRAFT_CR_NOT_OWNST_REQ_OBJ, null,
                                                                    (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                                    -1, null, (short)CEnumerator.MessageType.ValidationFailed);

                                        bVerify = false;
                                    }

                                    // The rule for removing requests mirrors object removal: DRAFT
                                    // only, and the same message.
                                    if (eRetStatus != CEnumerator.ChangeProposal.Status.DRAFT)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ChangeManagement, ChangeManagement.CHANGE_NOT_REMOVE_CR_OBJECTS, null,
                                                                    (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                                    -1, null, (short)CEnumerator.MessageType.ValidationFailed);
                                        bVerify = false;
                                    }

                                    oDataSet = new DataSet();

                                    // A second parameter set reads REQUEST_STATUS for the same
                                    // request.
                                    CSQLManager.MakeParm(ref oDataSet, "REQUEST_ID", CEnumerator.DBManager.DataTypes.Int,
                                                                    oChangeRequest.cRObjects[iOblCnt].cRObjectChangeRequests[iReqCnt].cRRequestDetails.REQUEST_ID.ToString());

                                    // Only requests with REQUEST_STATUS 0 may be removed. Any
                                    // other status returns immediately.
                                    if (oDBManager.GetFieldValue<int>("CR_REQUESTS", "REQUEST_STATUS", ref iRequestStatus, oDataSet) != CEnumerator.ReturnCode.SUCCESS)
                                    {
                                        // The message is added and validation continues without
                                        // the REQUEST_STATUS value for this request.
                                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ChangeManagement, ChangeManagement.CHANGE_CR_REQ_DTLS_NOT_FOUND, null,
                                                                    (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                                    -1, null, (short)CEnumerator.MessageType.ValidationFailed);

                                        bVerify = false;
                                    }
                                    else if (iRequestStatus != 0)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ChangeManagement, ChangeManagement.CHANGE_CR_REQST_NOT_DELETE_SUBMT_OR_REJCTD, null,
                                                                    (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                                    -1, null, (short)CEnumerator.MessageType.ValidationFailed);
                                        bVerify = false;

                                        // Only a non-zero REQUEST_STATUS returns early here. The
                                        // missing-row case above lets validation continue.
                                        return eRetVal;
                                    }

                                }
                                else if (oChangeRequest.cRObjects[iOblCnt].cRObjectChangeRequests[iReqCnt].cRRequestDetails.OPERATION_ID == 1)
                                {
                                    oDataSet = new DataSet();

                                    // REQUEST_ID keys the REQUEST_BY lookup for an updated
                                    // request.
                                    CSQLManager.MakeParm(ref oDataSet, "REQUEST_ID", CEnumerator.DBManager.DataTypes.Int,
                                                                    oChangeRequest.cRObjects[iOblCnt].cRObjectChangeRequests[iReqCnt].cRRequestDetails.REQUEST_ID.ToString());


                                    // The requester is needed for the ownership rules. If it
                                    // cannot be read, validation stops.
                                    if (oDBManager.GetFieldValue<int>("CR_REQUESTS", "REQUEST_BY", ref iRequester, oDataSet) != CEnumerator.ReturnCode.SUCCESS)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ChangeManagement, ChangeManagement.CHANGE_CR_REQ_DTLS_NOT_FOUND, null,
                                                                    (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                                    -1, null, (short)CEnumerator.MessageType.ValidationFailed);

                                        bVerify = false;

                                        // Both early returns in this branch skip all remaining
                                        // requests, objects and custom properties.
                                        return eRetVal;
                                    }
                                    else if (eRetStatus == CEnumerator.ChangeProposal.Status.DRAFT && iRequester != moBaton.iUserId && moBaton.msLoginName.ToUpper() != "ADMIN")
                                    {
                                        // This owner rule applies only in DRAFT. Non-owners in
                                        // TO_BE_SUBMITTED are handled by the workflow check below
                                        // instead.
                                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ChangeManagement, ChangeManagement.CHANGE_USER_IS_NOT_CR_OWNER, null,
                                                                               (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                                               -1, null, (short)CEnumerator.MessageType.ValidationFailed);

                                        bVerify = false;

                                        return eRetVal;
                                    }

                                    // In TO_BE_SUBMITTED, a user other than the requester must be
                                    // the active workflow user for this CR.
                                    if (eRetStatus == CEnumerator.ChangeProposal.Status.TO_BE_SUBMITTED
                                            && iRequester != moBaton.iUserId && moBaton.msLoginName.ToUpper() != "ADMIN")
                                    {
                                        // A new CWorkflow is built for this single active-user
                                        // check on the CR.
                                        CWorkflow oWorkflow = new CWorkflow(ref moBaton);

                                        msg = new DataSet();
                                        if (!oWorkflow.IsActiveUser(iCRId, CEnumerator.Objects.ChgMgmt, moBaton.msLoginName, ref msg))
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ChangeManagement, ChangeManagement.CHANGE_CR_USER_NOT_ACTIVESTEP, null,
                                                                                   (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                                                   -1, null, (short)CEnumerator.MessageType.ValidationFailed);

                                            bVerify = false;
                                        }
                                    }

                                    // Outside DRAFT, sending both the description and the cause
                                    // code together is rejected.
                                    if (eRetStatus != CEnumerator.ChangeProposal.Status.DRAFT)
                                    {
                                        // Example: in TO_BE_SUBMITTED, sending CHANGE_DESCRIPTION
                                        // "x" together with CAUSE_CODE_ID 4 adds this message.
                                        // Sending only one of them passes.
                                        if (oChangeRequest.cRObjects[iOblCnt].cRObjectChangeRequests[iReqCnt].cRRequestDetails.CHANGE_DESCRIPTION != null && oChangeRequest.cRObjects[iOblCnt].cRObjectChangeRequests[iReqCnt].cRRequestDetails.CAUSE_CODE_ID != null)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ChangeManagement, ChangeManagement.CHANGE_CR_CAUSECODE_NOTMANDATORY, null,
                                                                        (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                                        -1, null, (short)CEnumerator.MessageType.ValidationFailed);

                                            bVerify = false;

                                        }
                                    }
                                    else
                                    {
                                        // In DRAFT, only requests with status 0 may be updated.
                                        oDataSet = new DataSet();

                                        // This branch is reached only for DRAFT, because the outer
                                        // test already handled every other status.
                                        CSQLManager.MakeParm(ref oDataSet, "REQUEST_ID", CEnumerator.DBManager.DataTypes.Int,
                                                                        oChangeRequest.cRObjects[iOblCnt].cRObjectChangeRequests[iReqCnt].cRRequestDetails.REQUEST_ID.ToString());

                                        if (oDBManager.GetFieldValue<int>("CR_REQUESTS", "REQUEST_STATUS", ref iRequestStatus, oDataSet) != CEnumerator.ReturnCode.SUCCESS)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ChangeManagement, ChangeManagement.CHANGE_CR_REQ_DTLS_NOT_FOUND, null,
                                                                        (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                                        -1, null, (short)CEnumerator.MessageType.ValidationFailed);

                                            bVerify = false;

                                            // Either outcome here returns at once, unlike the
                                            // removal branch, where a missing row only adds a
                                            // message.
                                            return eRetVal;
                                        }
                                        else if (iRequestStatus != 0)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ChangeManagement, ChangeManagement.CHANGE_CR_REQST_NOT_UPDATE_SUBMT_OR_REJCTD, null,
                                                                        (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                                        -1, null, (short)CEnumerator.MessageType.ValidationFailed);
                                            bVerify = false;

                                            return eRetVal;
                                        }
                                    }
                                }
                                else if (eRetStatus != CEnumerator.ChangeProposal.Status.DRAFT)
                                {
                                    // Any request operation other than 1 or 2 ends here when the
                                    // CR is not DRAFT, including 0 and a null operation.
                                    // ChangeManagement message 111 is added.
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ChangeManagement, 111, null,
                                                                (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                                -1, null, (short)CEnumerator.MessageType.ValidationFailed);
                                    bVerify = false;
                                }
                                else if (string.IsNullOrEmpty(Convert.ToString(oChangeRequest.cRObjects[iOblCnt].cRObjectChangeRequests[iReqCnt].cRRequestDetails.CHANGE_DESCRIPTION)))
                                {
                                    // Convert.ToString turns a null description into "", so in
                                    // DRAFT a null description on a new request also gets this
                                    // message.
                                    olstBeFormat1 = new List<string>();
                                    olstBeFormat1.Add("change description");
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ChangeManagement, ChangeManagement.GEN_INVALID_FIELD_MSG, olstBeFormat1,
                                                    (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                    -1, null, (short)CEnumerator.MessageType.ValidationFailed);

                                    bVerify = false;
                                }

                                //Change Cause Code
                                int.TryParse(oChangeRequest.cRObjects[iOblCnt].cRObjectChangeRequests[iReqCnt].cRRequestDetails.CAUSE_CODE_ID.ToString(), out CauseCodeId);
                                // The cause code check runs for every request operation, including
                                // removal, whenever a positive code is supplied.
                                if (CauseCodeId > 0)
                                {
                                    oDataSet = new DataSet();

                                    // CAUSE_CODE is the only key, so any existing cause code
                                    // passes regardless of the request.
                                    CSQLManager.MakeParm(ref oDataSet, "CAUSE_CODE", CEnumerator.DBManager.DataTypes.Int, CauseCodeId.ToString());
                                    if (oDBManager.GetRowCount("CAUSE_CODE_MSTR", "CAUSE_CODE", oDataSet) == 0)
                                    {

                                        olstBeFormat1 = new List<string>();
                                        olstBeFormat1.Add("cause code");
                                        // The message is parameterised with the field name "cause
                                        // code".
                                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ChangeManagement, ChangeManagement.GEN_INVALID_FIELD_MSG, olstBeFormat1,
                                                                    (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                                    -1, null, (short)CEnumerator.MessageType.ValidationFailed);

                                        bVerify = false;
                                    }
                                }

                                // An empty description that is not null is rejected for every
                                // operation.
                                if (oChangeRequest.cRObjects[iOblCnt].cRObjectChangeRequests[iReqCnt].cRRequestDetails.CHANGE_DESCRIPTION != null)
                                {
                                    // Example: a new request in DRAFT with CHANGE_DESCRIPTION ""
                                    // gets two "change description" messages, one from the branch
                                    // above and one here. A null description gets only the first.
                                    if (string.IsNullOrEmpty(oChangeRequest.cRObjects[iOblCnt].cRObjectChangeRequests[iReqCnt].cRRequestDetails.CHANGE_DESCRIPTION.ToString()))
                                    {
                                        olstBeFormat1 = new List<string>();
                                        olstBeFormat1.Add("change description");
                                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ChangeManagement, ChangeManagement.GEN_INVALID_FIELD_MSG, olstBeFormat1,
                                                                    (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                                    -1, null, (short)CEnumerator.MessageType.ValidationFailed);

                                        bVerify = false;
                                    }
                                }

                                //To Add Attachments
                                if (oChangeRequest.cRObjects[iOblCnt].cRObjectChangeRequests[iReqCnt].cRRequestAttachments != null && oChangeRequest.cRObjects[iOblCnt].cRObjectChangeRequests[iReqCnt].cRRequestAttachments.Count > 0)
                                {
                                    // Attachments are checked for any request operation, including
                                    // requests that are being removed.
                                    iAttCount = oChangeRequest.cRObjects[iOblCnt].cRObjectChangeRequests[iReqCnt].cRRequestAttachments.Count;

                                    // Attachments with an operation other than 0 or 2 are not
                                    // checked.
                                    for (int iAttCnt = 0; iAttCnt < iAttCount; iAttCnt++)
                                    {
                                        // Only new attachments with a type are checked. Types 0
                                        // (document) and 49 (file) are checked for existence.
                                        if (oChangeRequest.cRObjects[iOblCnt].cRObjectChangeRequests[iReqCnt].cRRequestAttachments[iAttCnt].OPERATION_ID == 0)
                                        {
                                            // A new attachment with a null OBJECT_TYPE skips every
                                            // check, including the workflow check.
                                            if (oChangeRequest.cRObjects[iOblCnt].cRObjectChangeRequests[iReqCnt].cRRequestAttachments[iAttCnt].OBJECT_TYPE != null)
                                            {
                                                // iRequester comes from the most recent request
                                                // lookup. For a new request in this loop it may
                                                // still hold a value from an earlier request.
                                                if (iRequester != moBaton.iUserId && moBaton.msLoginName.ToUpper() != "ADMIN")
                                                {
                                                    // The workflow check is repeated for each new typed
                                                    // attachment, and each failure adds its own message.
                                                    CWorkflow oWorkflow = new CWorkflow(ref moBaton);

                                                    msg = new DataSet();
                                                    if (!oWorkflow.IsActiveUser(iCRId, CEnumerator.Objects.ChgMgmt, moBaton.msLoginName, ref msg))
                                                    {
                                                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ChangeManagement, ChangeManagement.CHG_MGMT_CR_ATT_USER_NOT_ACTVE_STEP, null,
                                                                               (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                                               -1, null, (short)CEnumerator.MessageType.ValidationFailed);

                                                        bVerify = false;
                                                    }
                                                }

                                                if (oChangeRequest.cRObjects[iOblCnt].cRObjectChangeRequests[iReqCnt].cRRequestAttachments[iAttCnt].OBJECT_TYPE == 0)
                                                {
                                                    oDataSet = new DataSet();

                                                    // The attachment's OBJECT_ID is matched against
                                                    // DOC_INFO.IDOC_ID.
                                                    CSQLManager.MakeParm(ref oDataSet, "IDOC_ID", CEnumerator.DBManager.DataTypes.Int,
                                                                                oChangeRequest.cRObjects[iOblCnt].cRObjectChangeRequests[iReqCnt].cRRequestAttachments[iAttCnt].OBJECT_ID.ToString());
                                                    if (oDBManager.GetRowCount("DOC_INFO", "IDOC_ID", oDataSet) == 0)
                                                    {
                                                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Document, DocumentParent.DOCUMENT_NOT_FOUND, null,
                                                                                   (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                                                   -1, null, (short)CEnumerator.MessageType.ValidationFailed);

                                                        bVerify = false;
                                                    }
                                                }

                                                // OBJECT_ID must also be non-null for this lookup,
                                                // while the type 0 lookup above does not test it.
                                                if (oChangeRequest.cRObjects[iOblCnt].cRObjectChangeRequests[iReqCnt].cRRequestAttachments[iAttCnt].OBJECT_TYPE != null &&
                                                    oChangeRequest.cRObjects[iOblCnt].cRObjectChangeRequests[iReqCnt].cRRequestAttachments[iAttCnt].OBJECT_ID != null &&
                                                    oChangeRequest.cRObjects[iOblCnt].cRObjectChangeRequests[iReqCnt].cRRequestAttachments[iAttCnt].OBJECT_TYPE == 49)
                                                {
                                                    oDataSet = new DataSet();

                                                    // The attachment's OBJECT_ID is matched against
                                                    // FILE_INDEX.FILE_ID.
                                                    CSQLManager.MakeParm(ref oDataSet, "FILE_ID", CEnumerator.DBManager.DataTypes.Int,
                                                                                 oChangeRequest.cRObjects[iOblCnt].cRObjectChangeRequests[iReqCnt].cRRequestAttachments[iAttCnt].OBJECT_ID.ToString());

                                                    if (oDBManager.GetRowCount("FILE_INDEX", "FILE_ID", oDataSet) == 0)
                                                    {
                                                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Document, DocumentParent.Get_REFERENCE_FILE_NOT_EXISTS, null,
                                                                                   (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                                                   -1, null, (short)CEnumerator.MessageType.ValidationFailed);

                                                        bVerify = false;
                                                    }
                                                }
                                            }
                                        }
                                        else if (oChangeRequest.cRObjects[iOblCnt].cRObjectChangeRequests[iReqCnt].cRRequestAttachments[iAttCnt].OPERATION_ID == 2)
                                        {
                                            // Reset so a failed lookup cannot reuse an earlier
                                            // owner and pass the ownership check.
                                            iOwner = -1;

                                            // The attachment row is identified by the request,
                                            // object id and object type together.
                                            oDataSet = new DataSet();

                                            CSQLManager.MakeParm(ref oDataSet, "REQUEST_ID", CEnumerator.DBManager.DataTypes.Int,
                                                                            oChangeRequest.cRObjects[iOblCnt].cRObjectChangeRequests[iReqCnt].cRRequestDetails.REQUEST_ID.ToString());

                                            CSQLManager.MakeParm(ref oDataSet, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Int,
                                                                        oChangeRequest.cRObjects[iOblCnt].cRObjectChangeRequests[iReqCnt].cRRequestAttachments[iAttCnt].OBJECT_ID.ToString());

                                            CSQLManager.MakeParm(ref oDataSet, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Int,
                                                                        oChangeRequest.cRObjects[iOblCnt].cRObjectChangeRequests[iReqCnt].cRRequestAttachments[iAttCnt].OBJECT_TYPE.ToString());

                                            // LAST_EDITED_BY, not a creator column, is what the
                                            // ownership rule compares for attachments.
                                            if (oDBManager.GetFieldValue<int>("CR_REQUEST_ATTACHMENTS", "LAST_EDITED_BY", ref iOwner, oDataSet) != CEnumerator.ReturnCode.SUCCESS)
                                            {
                                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ChangeManagement, ChangeManagement.CHANGE_CR_FETCH_INVALID_ATT_DTLS, null,
                                                                       (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                                       -1, null, (short)CEnumerator.MessageType.ValidationFailed);

                                                bVerify = false;
                                            }

                                            // This check runs even when the lookup failed. In that
                                            // case iOwner is -1, and a non-ADMIN caller also gets
                                            // the not-owner message.
                                            if (iOwner != moBaton.iUserId && moBaton.msLoginName.ToUpper() != "ADMIN")
                                            {
                                                // On a failed lookup a non-ADMIN caller gets two
                                                // messages, the fetch message and this one.
                                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ChangeManagement, ChangeManagement.CHANGE_NOT_OWN_CR_ATTACHMNTS, null,
                                                                       (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                                       -1, null, (short)CEnumerator.MessageType.ValidationFailed);

                                                bVerify = false;
                                            }
                                        }
                                    }
                                }

                                //To Add Comments
                                if (oChangeRequest.cRObjects[iOblCnt].cRObjectChangeRequests[iReqCnt].cRRequestComments != null && oChangeRequest.cRObjects[iOblCnt].cRObjectChangeRequests[iReqCnt].cRRequestComments.Count > 0)
                                {
                                    iCmtCount = oChangeRequest.cRObjects[iOblCnt].cRObjectChangeRequests[iReqCnt].cRRequestComments.Count;

                                    // Comments are checked in list order. Operations other than 0,
                                    // 1 and 2 pass unchecked.
                                    for (int iCmtcnt = 0; iCmtcnt < iCmtCount; iCmtcnt++)
                                    {
                                        // Deleting a comment needs its author or ADMIN, and only
                                        // DISPOSITION comments may be removed.
                                        if (oChangeRequest.cRObjects[iOblCnt].cRObjectChangeRequests[iReqCnt].cRRequestComments[iCmtcnt].OPERATION_ID == 2)
                                        {
                                            oDataSet = new DataSet();

                                            // COMMENT_ID alone keys both the author and the type
                                            // lookups.
                                            CSQLManager.MakeParm(ref oDataSet, "COMMENT_ID", CEnumerator.DBManager.DataTypes.Int,
                                                                            oChangeRequest.cRObjects[iOblCnt].cRObjectChangeRequests[iReqCnt].cRRequestComments[iCmtcnt].COMMENT_ID.ToString());

                                            if (oDBManager.GetFieldValue<int>("CR_REQUEST_COMMENTS", "COMMENTED_BY", ref iComment, oDataSet) != CEnumerator.ReturnCode.SUCCESS)
                                            {
                                                // The message is added and the owner comparison
                                                // below still runs.
                                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ChangeManagement, ChangeManagement.CHANGE_CR_FETCH_INVALID_CMT_DTLS, null,
                                                                       (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                                       -1, null, (short)CEnumerator.MessageType.ValidationFailed);

                                                bVerify = false;
                                            }

                                            // If the author lookup failed, iComment keeps the
                                            // value from an earlier comment.
                                            if (iComment != moBaton.iUserId && moBaton.msLoginName.ToUpper() != "ADMIN")
                                            {
                                                // A non-author who is not ADMIN is rejected here,
                                                // and the comment type is not read.
                                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ChangeManagement, ChangeManagement.CHANGE_NOT_OWN_CR_COMMNTS, null,
                                                                       (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                                       -1, null, (short)CEnumerator.MessageType.ValidationFailed);

                                                bVerify = false;
                                            }
                                            else
                                            {
                                                oDataSet = new DataSet();

                                                // The type lookup runs only for the author or ADMIN,
                                                // with a new parameter set keyed on the same
                                                // COMMENT_ID.
                                                CSQLManager.MakeParm(ref oDataSet, "COMMENT_ID", CEnumerator.DBManager.DataTypes.Int,
                                                                                oChangeRequest.cRObjects[iOblCnt].cRObjectChangeRequests[iReqCnt].cRRequestComments[iCmtcnt].COMMENT_ID.ToString());

                                                if (oDBManager.GetFieldValue<int>("CR_REQUEST_COMMENTS", "COMMENT_TYPE", ref iCommentType, oDataSet) != CEnumerator.ReturnCode.SUCCESS)
                                                {
                                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ChangeManagement, ChangeManagement.CHANGE_CR_FETCH_INVALID_CMT_DTLS, null,
                                                                           (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                                           -1, null, (short)CEnumerator.MessageType.ValidationFailed);

                                                    bVerify = false;
                                                }
                                                else if (iCommentType != (int)CEnumerator.CommentTypes.DISPOSITION)
                                                {
                                                    // Example: a comment whose COMMENT_TYPE is not
                                                    // DISPOSITION cannot be removed, even by its author.
                                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ChangeManagement, ChangeManagement.CHANGE_CR_NOT_CREATE_REMARKS, null,
                                                                           (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                                           -1, null, (short)CEnumerator.MessageType.ValidationFailed);

                                                    bVerify = false;
                                                }
                                            }
                                        }

                                        else if (oChangeRequest.cRObjects[iOblCnt].cRObjectChangeRequests[iReqCnt].cRRequestComments[iCmtcnt].OPERATION_ID == 1)
                                        {
                                            oDataSet = new DataSet();

                                            CSQLManager.MakeParm(ref oDataSet, "COMMENT_ID", CEnumerator.DBManager.DataTypes.Int,
                                                                            oChangeRequest.cRObjects[iOblCnt].cRObjectChangeRequests[iReqCnt].cRRequestComments[iCmtcnt].COMMENT_ID.ToString());

                                            // Reads the author of the comment being updated, the
                                            // same lookup as for removal.
                                            if (oDBManager.GetFieldValue<int>("CR_REQUEST_COMMENTS", "COMMENTED_BY", ref iComment, oDataSet) != CEnumerator.ReturnCode.SUCCESS)
                                            {
                                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ChangeManagement, ChangeManagement.CHANGE_CR_FETCH_INVALID_CMT_DTLS, null,
                                                                        (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                                        -1, null, (short)CEnumerator.MessageType.ValidationFailed);

                                                bVerify = false;
                                            }

                                            // A non-author may edit a comment only as the active
                                            // workflow user. The author or ADMIN may edit
                                            // DISPOSITION comments only.
                                            if (iComment != moBaton.iUserId && moBaton.msLoginName.ToUpper() != "ADMIN")
                                            {
                                                // A non-author must be the active workflow user.
                                                // This path never reads the comment type.
                                                CWorkflow oWorkflow = new CWorkflow(ref moBaton);

                                                msg = new DataSet();
                                                if (!oWorkflow.IsActiveUser(iCRId, CEnumerator.Objects.ChgMgmt, moBaton.msLoginName, ref msg))
                                                {
                                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ChangeManagement, ChangeManagement.CHANGE_CR_USER_NOT_ACTIVESTEP, null,
                                                                           (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                                           -1, null, (short)CEnumerator.MessageType.ValidationFailed);

                                                    bVerify = false;
                                                }
                                            }
                                            else
                                            {
                                                // The author or ADMIN path reads COMMENT_TYPE with
                                                // its own parameter set.
                                                oDataSet = new DataSet();

                                                CSQLManager.MakeParm(ref oDataSet, "COMMENT_ID", CEnumerator.DBManager.DataTypes.Int,
                                                                                oChangeRequest.cRObjects[iOblCnt].cRObjectChangeRequests[iReqCnt].cRRequestComments[iCmtcnt].COMMENT_ID.ToString());

                                                if (oDBManager.GetFieldValue<int>("CR_REQUEST_COMMENTS", "COMMENT_TYPE", ref iCommentType, oDataSet) != CEnumerator.ReturnCode.SUCCESS)
                                                {
                                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ChangeManagement, ChangeManagement.CHANGE_CR_FETCH_INVALID_CMT_DTLS, null,
                                                                           (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                                           -1, null, (short)CEnumerator.MessageType.ValidationFailed);

                                                    bVerify = false;
                                                }
                                                else if (iCommentType != (int)CEnumerator.CommentTypes.DISPOSITION)
                                                {
                                                    // The same non-DISPOSITION message as for removal is
                                                    // used for updates.
                                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ChangeManagement, ChangeManagement.CHANGE_CR_NOT_CREATE_REMARKS, null,
                                                                           (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                                           -1, null, (short)CEnumerator.MessageType.ValidationFailed);

                                                    bVerify = false;
                                                }
                                            }
                                        }
                                        else if (oChangeRequest.cRObjects[iOblCnt].cRObjectChangeRequests[iReqCnt].cRRequestComments[iCmtcnt].OPERATION_ID == 0)
                                        {

                                            // Adding a comment on someone else's request requires
                                            // the caller to be the active workflow user.
                                            if (iRequester != moBaton.iUserId && moBaton.msLoginName.ToUpper() != "ADMIN")
                                            {
                                                // New comments have no stored author, so the check
                                                // compares against iRequester.
                                                CWorkflow oWorkflow = new CWorkflow(ref moBaton);

                                                msg = new DataSet();
                                                if (!oWorkflow.IsActiveUser(iCRId, CEnumerator.Objects.ChgMgmt, moBaton.msLoginName, ref msg))
                                                {
                                                    // ChangeManagement message 117 is added when the
                                                    // caller is not the active workflow user.
                                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ChangeManagement, 117, null,
                                                                           (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                                           -1, null, (short)CEnumerator.MessageType.ValidationFailed);

                                                    bVerify = false;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                #endregion

                #region CUSTOM PROPERTIES...
                // The helper is built even when no custom properties are sent, and then only the
                // null and count checks run.
                oCustomProperties = new CCustomProperties(ref moBaton);
                dsCustomProperties = new DataSet();
                // With no custom properties, this block is skipped and the result rests on the
                // earlier checks alone.
                if (oChangeRequest.cRCustomProperty != null && oChangeRequest.cRCustomProperty.Count > 0)
                {
                    // The returned DataSet is expected to contain INPUT_MAIN and INPUT_PROPERTIES
                    // tables, which are read by name below.
                    dsCustomProperties = oCustomProperties.GetSchemaSaveCustomProperties();
                    // The schema must contain at least two tables. Even so, the code continues and
                    // reads tables by name, so a missing schema throws and ends in the catch
                    // block.
                    if (dsCustomProperties == null || dsCustomProperties.Tables.Count < 2)
                    {
                        // olstBeFormat1 here holds whichever format list was built last, not a
                        // value set for this message.
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ChangeManagement, ChangeManagement.CHANGE_CUSTOM_PROPERTIES, olstBeFormat1, (short)CEnumerator.MessageType.ValidationFailed), -1, -1, null, (short)CEnumerator.MessageType.ValidationFailed);
                        bVerify = false;
                    }

                    oDataSet = new DataSet();
                    // The OBJECT parameter is the integer value of Genealogy.CHANGE_MGMT.
                    CSQLManager.MakeParm(ref oDataSet, "OBJECT", CEnumerator.DBManager.DataTypes.Int, ((int)CEnumerator.Genealogy.CHANGE_MGMT).ToString());
                    // Maps the change-management genealogy entry to the object id used for custom
                    // properties.
                    if (oDBManager.GetFieldValue<int>("GENEALOGY", "GENO_KEY", ref iiObjType, oDataSet) != CEnumerator.ReturnCode.SUCCESS)
                    {
                        olstBeFormat1 = new List<string>();
                        // The message is parameterised with the field name "genealogy".
                        olstBeFormat1.Add("genealogy");
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ChangeManagement, ChangeManagement.GEN_INVALID_FIELD_MSG, olstBeFormat1, (short)CEnumerator.MessageType.ValidationFailed), -1, -1, null, (short)CEnumerator.MessageType.ValidationFailed);
                        bVerify = false;
                    }

                    // A single main row describes the change-management object whose properties
                    // are validated.
                    dr = dsCustomProperties.Tables["INPUT_MAIN"].NewRow();
                    // PROCESS_ID 1 links the main row to its property rows within this validation
                    // batch.
                    dr["PROCESS_ID"] = 1;
                    // This is the GENO_KEY read above, or 0 if that read failed.
                    dr["OBJECT_ID"] = iiObjType;
                    // OBJECT_TYPE is fixed at 10 for this row.
                    dr["OBJECT_TYPE"] = 10;
                    // No revision applies to this object, so the column gets DBNull.
                    dr["OBJECT_REV_NO"] = DBNull.Value;
                    dsCustomProperties.Tables["INPUT_MAIN"].Rows.Add(dr);

                    // Each supplied property becomes one INPUT_PROPERTIES row under the same
                    // PROCESS_ID.
                    for (int i = 0; i < oChangeRequest.cRCustomProperty.Count; i++)
                    {
                        dr = dsCustomProperties.Tables["INPUT_PROPERTIES"].NewRow();
                        dr["PROCESS_ID"] = 1;
                        dr["CHAR_FIELD"] = oChangeRequest.cRCustomProperty[i].CHAR_FIELD.ToString();
                        // A null CHAR_VALUE or LOV_ID leaves that column unassigned in the new
                        // row.
                        if (oChangeRequest.cRCustomProperty[i].CHAR_VALUE != null)
                        {
                            dr["CHAR_VALUE"] = oChangeRequest.cRCustomProperty[i].CHAR_VALUE.ToString();
                        }
                        if (oChangeRequest.cRCustomProperty[i].LOV_ID != null)
                        {
                            dr["LOV_ID"] = oChangeRequest.cRCustomProperty[i].LOV_ID;
                        }
                        // Rows are appended in request order.
                        dsCustomProperties.Tables["INPUT_PROPERTIES"].Rows.Add(dr);
                    }

                    // Accepting the changes marks the added rows as unchanged before they are
                    // passed to validation.
                    dsCustomProperties.AcceptChanges();
                    // Only UNKNOWN_ERROR counts as a failure. Other return codes let the
                    // validation pass.
                    if (oCustomProperties.ValidateSaveCustomProperties(ref dsCustomProperties) == CEnumerator.ReturnCode.UNKNOWN_ERROR)
                        bVerify = false;
                }

                // SUCCESS is set only when the whole pass, custom properties included, left
                // bVerify true. Otherwise eRetVal stays UNKNOWN_ERROR.
                if (bVerify)
                {
                    eRetVal = CEnumerator.ReturnCode.SUCCESS;
                }


                #endregion
            }
            catch (Exception ex)
            {
                // Any exception becomes a failure, and the exception text is the message
                // parameter.
                eRetVal = CEnumerator.ReturnCode.UNKNOWN_ERROR;

                // The format list holds only the exception message.
                olstBeFormat = new List<String>();
                olstBeFormat.Add(ex.Message);
                // Messages added before the exception stay in the baton alongside this general
                // error.
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ChangeManagement, ChangeManagement.CHANGE_GEN_ERROR, olstBeFormat,
                                                                    (short)CEnumerator.MessageType.ValidationFailed), -1,
                                                                    -1, null, (short)CEnumerator.MessageType.ValidationFailed);
            }
            finally
            {
                #region CLEAR VARIABLES...
                // The finally block runs on every exit, including the early returns inside the
                // try, and drops the local references.
                oDiag = null;
                oDBManager = null;
                ds = null;
                olstBeFormat = null;
                olstBeFormat1 = null;
                oDataSet = null;
                oTempData = null;
                oCustomProperties = null;
                dsCustomProperties = null;
                dr = null;
                oTools = null;
                #endregion
            }
            // Returns SUCCESS only from the normal path with bVerify true. The catch path and a
            // cleared bVerify both return UNKNOWN_ERROR.
            return eRetVal;
        }
        #endregion
    }
}
