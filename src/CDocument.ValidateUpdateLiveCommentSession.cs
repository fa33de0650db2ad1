/*
 * Validates create, update and remove requests for live comment sessions before they are saved.
 * Each validator starts with a failed return code, runs its checks in order against the request
 * and the database, and stops at the first failed check after adding that check's message to
 * moBaton. Only a request that passes every check reaches the line that sets Success. All three
 * record Enter and Exit diagnostics and rely on moBaton for messages, the caller's user ID and
 * login name. An exception anywhere becomes message 1 and leaves the result as Failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Web;
using Wrench_DataContract;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    /// <summary>
    /// CRUD methods
    /// </summary>
    public partial class CDocument
    {
        #region create, edit(update), delete validation methods
        /// <summary>
        /// Validates the creation of a new live comment session
        /// </summary>
        /// <param name="oLiveCommentSessions">The live comment session to validate</param>
        /// <returns>ReturnCode indicating success or failure</returns>
        private CEnumerator.ReturnCode ValidateCreateLiveCommentSession(Wrench_DataContract.Document.LiveCommentSessions oLiveCommentSessions) {
            // Enter is logged here and Exit in the finally block, so the two are paired on every
            // path, early returns included.
            CDiagnostics moDiag = new CDiagnostics(ref moBaton);
            // Starts as Failed, so every early return below reports failure without setting the
            // code again.
            CEnumerator.ReturnCode returnCode = CEnumerator.ReturnCode.Failed;
            CDBManager moDBManager = null;
            System.Data.DataSet moDataSet = null;
            System.Collections.Generic.List<string> moCharReplacements = null;
            bool bIsGoodToGo = true;
            List<int> documentIds = new List<int>(); // Collecting for use in getting multi document meta objects
            // Filled from the files' RELATED_IDOC_ID values further down, not from
            // LiveCommentSessionResources.
            List<int> iResourceIds = new List<int>();

            System.Data.DataSet moDataSetMetaObject = null;
            List<string> moCharReplacementsMetaObject = null;
            try {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                moDBManager = new CDBManager(ref moBaton);

                /* confirm content entered */
                // a request without its session is refused as ValidateUpdateLiveCommentSession/ValidateRemoveLiveCommentSession refuse it
                if (oLiveCommentSessions == null || oLiveCommentSessions.LiveCommentSession == null) {
                    // Covers both a missing request and a request whose LiveCommentSession is
                    // missing, with message 2.
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT_MANAGER, 2),
                        "", -1, -1);
                    return returnCode;
                }

                // A null name and an empty name are both refused with message 456; a name of only
                // spaces passes this check.
                if (string.IsNullOrEmpty(oLiveCommentSessions.LiveCommentSession.SESSION_NAME)) {
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT_MANAGER, 456),
                        "", -1, -1);

                    return returnCode;
                }
                // DateTime.MinValue is the default value of a DateTime, so an expiry that was
                // never set fails here, as does any viewer type ID of 0 or below.
                if (oLiveCommentSessions.LiveCommentSession.VIEWER_TYPE_ID < 1 || oLiveCommentSessions.LiveCommentSession.EXPIRY_DATE == DateTime.MinValue) {
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT_MANAGER, 457),
                        "", -1, -1);
                    return returnCode;
                }

                /* Security */
                /* No Security Checks right now*/

                /* ensure session name is unique */
                moDataSet = new System.Data.DataSet();
                // Any existing session with the same name fails creation with message 489, since a
                // new session has no ID of its own to leave out.
                CSQLManager.MakeParm(
                    ref moDataSet,
                    "SESSION_NAME",
                    CEnumerator.DBManager.DataTypes.STRING,
                    ((Wrench_DataContract.Document.LiveCommentSessions)oLiveCommentSessions).LiveCommentSession.SESSION_NAME
                    );
                if (moDBManager.GetRowCount("LIVE_COMMENT_SESSION", "SESSION_ID", moDataSet) > 0) {
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT_MANAGER, 489),
                        "", -1, -1
                        );
                    return returnCode;
                }
                /* ensure session type id is valid */
                moDataSet = new System.Data.DataSet();
                // The earlier check only rules out IDs below 1; this lookup also requires the ID
                // to exist in the viewer types table. For example, an ID of 9 with no row there
                // fails with message 468.
                CSQLManager.MakeParm(
                    ref moDataSet,
                    "VIEWER_TYPE_ID",
                    CEnumerator.DBManager.DataTypes.INT,
                    ((Wrench_DataContract.Document.LiveCommentSessions)oLiveCommentSessions).LiveCommentSession.VIEWER_TYPE_ID.ToString()
                    );
                if (moDBManager.GetRowCount("LIVE_COMMENT_VIEWER_TYPES", "VIEWER_TYPE_ID", moDataSet) < 1) {
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT_MANAGER, 468),
                        "", -1, -1
                        );
                    return returnCode;
                }

                // A session must list at least one resource; null and an empty list both give
                // message 460.
                if (oLiveCommentSessions.LiveCommentSessionResources == null || oLiveCommentSessions.LiveCommentSessionResources.Count == 0) {
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT_MANAGER, 460),
                        "", -1, -1);
                    return returnCode;
                }

                // A session must list at least one file; null and an empty list both give message
                // 472.
                if(oLiveCommentSessions.LiveCommentSessionFiles == null || oLiveCommentSessions.LiveCommentSessionFiles.Count == 0) {
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT_MANAGER, 472),
                        "", -1, -1
                        );
                    return returnCode;
                }

                // Ensure the session's documents and resources are valid
                documentIds = oLiveCommentSessions.LiveCommentSessionFiles.Select(x => Convert.ToInt32(x.FILE_ID)).Distinct().ToList();
                // Convert.ToInt32 throws on text that is not a number, which lands in the catch
                // block as message 1. Distinct removes repeats, so files with FILE_ID values 7, 7
                // and 9 give the list 7, 9.
                iResourceIds = oLiveCommentSessions.LiveCommentSessionFiles.Select(x => Convert.ToInt32(x.RELATED_IDOC_ID)).Distinct().ToList();

                // Check Documents
                // Check resources
                moDataSetMetaObject = new System.Data.DataSet();
                // The two IDs lists become comma-joined strings, for example "7,9" and "12", and
                // are passed to SQL statement 366 in that order as its replacements.
                moCharReplacementsMetaObject = new List<string> {
                    String.Join(",", documentIds),
                    String.Join(",", iResourceIds)
                };
                // The statement is built from those replacement strings and run as is, with no
                // separate parameters.
                moDataSetMetaObject = moDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENT_MANAGER, 366, moCharReplacementsMetaObject));
                // Any returned row fails the check with message 474. A null result, no tables or
                // an empty first table all count as a pass.
                if (moDataSetMetaObject != null && moDataSetMetaObject.Tables.Count > 0 && moDataSetMetaObject.Tables[0].Rows.Count > 0) {
                    /* Creation Failed */
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT_MANAGER, 474),
                        "", -1, -1
                    );
                    return returnCode;
                }

                // Reached only when no check above has returned.
                if (bIsGoodToGo) { returnCode = CEnumerator.ReturnCode.Success; }

            } catch (Exception ex) {
                // The exception text becomes the single parameter of message 1; returnCode is not
                // changed, so the method returns Failed.
                moCharReplacements = new System.Collections.Generic.List<string>();
                moCharReplacements.Add(ex.Message);
                moBaton.Messages.Add(
                    CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT_MANAGER, 1, moCharReplacements), "", -1, -1);
                /* Creation Failed */
            } finally {
                // Runs on every exit, including the early returns and the catch, so Exit always
                // follows Enter.
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                moDiag = null; moDBManager = null; moCharReplacements = null; moDataSet = null; documentIds = null; iResourceIds = null;
                moDataSetMetaObject = null; moCharReplacementsMetaObject = null;
            }
            return returnCode;
        }

        /// <summary>
        /// Validates the update of a live comment session
        /// </summary>
        /// <param name="oLiveCommentSessions">The live comment session to validate</param>
        /// <returns>ReturnCode indicating success or failure</returns>
        private CEnumerator.ReturnCode ValidateUpdateLiveCommentSession(Wrench_DataContract.Document.LiveCommentSessions oLiveCommentSessions) {
            // Follows the same pattern as the create validator: diagnostics paired in finally, and
            // Failed until all checks pass.
            CDiagnostics moDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode returnCode = CEnumerator.ReturnCode.Failed;
            CDBManager moDBManager = null;
            System.Data.DataSet moDataSet = null;
            System.Collections.Generic.List<string> moCharReplacements = null;
            bool bIsGoodToGo = true;
            int i_SESSION_ID = -1;
            try {

                /* Diagnose, Prepare DBM */
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                moDBManager = new CDBManager(ref moBaton);

                /* confirm content */
                /* Validate input values for content manager */
                if (oLiveCommentSessions == null || oLiveCommentSessions.LiveCommentSession == null || !Int32.TryParse(oLiveCommentSessions.LiveCommentSession.SESSION_ID.ToString(), out i_SESSION_ID) || i_SESSION_ID < 1) {
                    // SESSION_ID is turned into text and parsed, so a value that does not parse or
                    // is below 1, such as 0, is refused with message 2. The parsed value is kept
                    // in i_SESSION_ID for the name check below.
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT_MANAGER, 2),
                        "", -1, -1);
                    return returnCode;
                }

                // Caller must own live comment session (resource) to update
                moDataSet = new System.Data.DataSet();
                // These three parameters ask whether the current user (moBaton.iUserId) is listed
                // as a resource of this session with the LIVECOMMENTSESSION resource type.
                CSQLManager.MakeParm(
                    ref moDataSet,
                    "SESSION_ID",
                    CEnumerator.DBManager.DataTypes.INT,
                    oLiveCommentSessions.LiveCommentSession.SESSION_ID.ToString()
                    );
                CSQLManager.MakeParm(
                    ref moDataSet,
                    "USER_ID",
                    CEnumerator.DBManager.DataTypes.INT,
                    moBaton.iUserId.ToString()
                    );
                CSQLManager.MakeParm(
                    ref moDataSet,
                    "RESOURCE_TYPE",
                    CEnumerator.DBManager.DataTypes.INT,
                    ((int)CEnumerator.LiveCommenting.ResourceType.LIVECOMMENTSESSION).ToString()
                    );
                // Both conditions must hold to refuse: no ownership row and LIVE_COMMENT_COMMENTER
                // access not Allowed. So a user with that access can update a session they do not
                // own. This refusal adds no message to moBaton.
                if (moDBManager.GetRowCount("LIVE_COMMENT_SESSION_RESOURCES", "SESSION_ID", moDataSet) < 1 &&
                    new CSecurity(ref moBaton).CheckSecurity(CEnumerator.Objects.LIVE_COMMENT, (int)CEnumerator.LiveCommenting.Security.LIVE_COMMENT, CEnumerator.LiveCommenting.Security.LIVE_COMMENT_COMMENTER, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allowed
                    ) {
                    /* No Update Permissions */
                    return returnCode;
                }

                /* Security */
                /* No security Checks right now*/

                // Check to make sure session name is not empty if not null (required)
                if (oLiveCommentSessions.LiveCommentSession.SESSION_NAME != null && ((Wrench_DataContract.Document.LiveCommentSessions)oLiveCommentSessions).LiveCommentSession.SESSION_NAME == string.Empty) {
                    // A null name means the name is left unchanged and is allowed; only an
                    // explicit empty string is refused, with message 456.
                    moBaton.Messages.Add(
                            CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT_MANAGER, 456),
                            "", -1, -1
                            );
                    return returnCode;
                }

                // If changing session name, ensure duplicate doesn't exist already
                if (oLiveCommentSessions.LiveCommentSession.SESSION_NAME != null) {
                    // NOTEQUALS on SESSION_ID leaves out the session's own row. For example,
                    // renaming session 5 to a name that session 8 already uses fails, while
                    // keeping session 5's current name passes.
                    moDataSet = new System.Data.DataSet();
                    CSQLManager.MakeParm(
                        ref moDataSet,
                        "SESSION_ID",
                        CEnumerator.DBManager.DataTypes.INT,
                        i_SESSION_ID.ToString(),
                        CEnumerator.DBManager.DBOperators.NOTEQUALS
                        );
                    CSQLManager.MakeParm(
                        ref moDataSet,
                        "SESSION_NAME",
                        CEnumerator.DBManager.DataTypes.STRING,
                        oLiveCommentSessions.LiveCommentSession.SESSION_NAME
                        );
                    // Any other session with the new name fails the update with message 489.
                    if (moDBManager.GetRowCount("LIVE_COMMENT_SESSION", "SESSION_ID", moDataSet) > 0) {
                        moBaton.Messages.Add(
                            CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT_MANAGER, 489),
                            "", -1, -1
                            );
                        return returnCode;
                    }
                }

                // Ensure viewer_type_id doesn't equal int.minvalue/null
                if (oLiveCommentSessions.LiveCommentSession.VIEWER_TYPE_ID == int.MinValue) {
                    // int.MinValue is treated as an unset viewer type and refused with message
                    // 457.
                    moBaton.Messages.Add(
                               CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT_MANAGER, 457),
                               "", -1, -1);
                    return returnCode;
                }
                // Ensure viewer_type_id is valid
                moDataSet = new System.Data.DataSet();
                // Only positive viewer type IDs are looked up in the viewer types table; other
                // values other than int.MinValue skip the lookup.
                if (((Wrench_DataContract.Document.LiveCommentSessions)oLiveCommentSessions).LiveCommentSession.VIEWER_TYPE_ID != null) {
                    if (((Wrench_DataContract.Document.LiveCommentSessions)oLiveCommentSessions).LiveCommentSession.VIEWER_TYPE_ID > 0) {
                        CSQLManager.MakeParm(
                            ref moDataSet,
                            "VIEWER_TYPE_ID",
                            CEnumerator.DBManager.DataTypes.INT,
                            ((Wrench_DataContract.Document.LiveCommentSessions)oLiveCommentSessions).LiveCommentSession.VIEWER_TYPE_ID.ToString()
                            );
                        // A positive ID with no row in the viewer types table fails with message
                        // 468.
                        if (moDBManager.GetRowCount("LIVE_COMMENT_VIEWER_TYPES", "VIEWER_TYPE_ID", moDataSet) < 1) {
                            moBaton.Messages.Add(
                                CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT_MANAGER, 468),
                                "", -1, -1
                                );
                            return returnCode;
                        }
                    }
                }

                // Reached only when every check above passed.
                if (bIsGoodToGo) { returnCode = CEnumerator.ReturnCode.Success; }

            } catch (Exception ex) {
                // The exception text is passed as the parameter of message 1, and the method
                // returns Failed.
                moCharReplacements = new System.Collections.Generic.List<string>();
                moCharReplacements.Add(ex.Message);
                moBaton.Messages.Add(
                    CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT_MANAGER, 1, moCharReplacements), "", -1, -1);
                /* Update Not Successful */
            } finally {
                // Runs on every exit, so Exit is always logged after Enter.
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                moDiag = null; moDBManager = null; moCharReplacements = null; moDataSet = null;
            }
            return returnCode;
        }

        /// <summary>
        /// Validates the removal of a live comment session
        /// </summary>
        /// <param name="oLiveCommentSessions">The live comment session to validate</param>
        /// <returns>ReturnCode indicating success or failure</returns>
        private CEnumerator.ReturnCode ValidateRemoveLiveCommentSession(Wrench_DataContract.Document.LiveCommentSessions oLiveCommentSessions) {
            // Uses the same layout as the update validator, but has fewer checks.
            CDiagnostics moDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode returnCode = CEnumerator.ReturnCode.Failed;
            CDBManager moDBManager = null;
            System.Data.DataSet moDataSet = null;
            System.Collections.Generic.List<string> moCharReplacements = null;
            bool bIsGoodToGo = true;
            int i_SESSION_ID = -1;
            try {

                /* Diagnose, Prepare DBM */
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                moDBManager = new CDBManager(ref moBaton);

                /* confirm content */
                /* Validate input values for content manager */
                if (oLiveCommentSessions == null || oLiveCommentSessions.LiveCommentSession == null || !Int32.TryParse(oLiveCommentSessions.LiveCommentSession.SESSION_ID.ToString(), out i_SESSION_ID) || i_SESSION_ID < 1) {
                    // Uses the same input rule as update: a missing request or session, or a
                    // SESSION_ID that is not an integer of 1 or more, gives message 2.
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT_MANAGER, 2),
                        "", -1, -1);
                    return returnCode;
                }

                // Caller must own live comment session (resource) to delete
                moDataSet = new System.Data.DataSet();
                // These parameters ask whether the current user is listed as a LIVECOMMENTSESSION
                // resource of this session.
                CSQLManager.MakeParm(
                    ref moDataSet,
                    "SESSION_ID",
                    CEnumerator.DBManager.DataTypes.INT,
                    oLiveCommentSessions.LiveCommentSession.SESSION_ID.ToString()
                    );
                CSQLManager.MakeParm(
                    ref moDataSet,
                    "USER_ID",
                    CEnumerator.DBManager.DataTypes.INT,
                    moBaton.iUserId.ToString()
                    );
                CSQLManager.MakeParm(
                    ref moDataSet,
                    "RESOURCE_TYPE",
                    CEnumerator.DBManager.DataTypes.INT,
                    ((int)CEnumerator.LiveCommenting.ResourceType.LIVECOMMENTSESSION).ToString()
                    );
                // Unlike update, there is no security-access fallback here, so only a listed owner
                // passes. Everyone else gets message 465.
                if (moDBManager.GetRowCount("LIVE_COMMENT_SESSION_RESOURCES", "SESSION_ID", moDataSet) < 1) {
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT_MANAGER, 465),
                        "", -1, -1);
                    return returnCode;
                }

                // Reached only when the ownership check found at least one row.
                if (bIsGoodToGo) { returnCode = CEnumerator.ReturnCode.Success; }

            } catch (Exception ex) {
                // The exception text becomes the parameter of message 1, and the result stays
                // Failed.
                moCharReplacements = new System.Collections.Generic.List<string>();
                moCharReplacements.Add(ex.Message);
                moBaton.Messages.Add(
                    CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT_MANAGER, 1, moCharReplacements), "", -1, -1);
                /* Removal Not Successful */
            } finally {
                // Runs on every exit, including the early returns, so each Enter gets its Exit.
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                moDiag = null; moDBManager = null; moCharReplacements = null; moDataSet = null;
            }
            return returnCode;
        }
        #endregion
    }
}
