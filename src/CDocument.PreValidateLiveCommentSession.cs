/*
 * Validates live comment session requests before they are acted on. Each check either passes or
 * adds an error message to moBaton.Messages, and on a message the method returns NotAssigned at
 * once. ValidateManageLiveCommentSessionActvites checks a session's activity list in a fixed
 * order: input shape, checks that apply only to callers without the Producer resource, the
 * caller's membership, file types, and conflicts between new and existing comment links.
 * PreValidateLiveCommentSession collects session ids from a DataRequest and reports every open
 * linked session that the database query returns. Both methods share moBaton for user id and
 * messages, and both turn any exception into message 1.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Policy;
using System.Web.Hosting;
using Wrench_DataContract.Document;
using Wrench_DataContract.Utilities;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CDocument
    {


        /// <summary>
        /// Returns Success only when every check passes. A failing check adds one error message and
        /// returns NotAssigned straight away, so the later checks, including the database queries,
        /// don't run.
        /// </summary>
        private CEnumerator.ReturnCode ValidateManageLiveCommentSessionActvites(Wrench_DataContract.Document.LiveCommentSessions oLiveCommentSessions)
        {
            // Diagnostics bracket the method, and the exit entry is written in finally, so it is
            // logged on early returns as well.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eRetCode = CEnumerator.ReturnCode.NotAssigned;

            CDBManager oDBManager = null;
            DataSet oDataSet = null;
            List<string> sParmValues = null;
            bool bSucceeded = true;
            int iSessionId = -1;
            List<string> alDataSqlParms = null;
            DataSet dsLiveCommentData = null;
            int iPublishRowCount = 0;
            List<int> alPublishParamValues = new List<int>();
            List<string> sLiLcsaFileIdCommetFileIdList = new List<string>();
            List<string> sLiExistingCommentLinkage = new List<string>();
            List<string> sLiRemainingConsolidated = new List<string>();
            List<string> sLiPublicationCommentList = new List<string>();
            List<int> iLiCreateFileIds = new List<int>();



            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEntry);
                oDBManager = new CDBManager(ref moBaton);


                // SESSION_ID is parsed from its string form. A value that does not parse, or is 0
                // or negative, is rejected together with a null payload, session or activity list.
                // For example, SESSION_ID 0 fails the iSessionId < 1 test and gives message 2.
                if (oLiveCommentSessions == null || oLiveCommentSessions.LiveCommentSession == null || oLiveCommentSessions.LiveCommentSessionActvities == null || !int.TryParse(oLiveCommentSessions.LiveCommentSession.SESSION_ID.ToString(), out iSessionId) || iSessionId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    return eRetCode;
                }

                oDataSet = new DataSet();
                // Together these parameters select LIVE_COMMENT_SESSION_RESOURCES rows for this
                // session where the calling user holds the Producer resource type.
                CSQLManager.MakeParm(ref oDataSet, "SESSION_ID", CEnumerator.DBManager.DataTypes.Int, iSessionId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDataSet, "USER_ID", CEnumerator.DBManager.DataTypes.Int, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDataSet, "RESOURCE_TYPE", CEnumerator.DBManager.DataTypes.Int, ((int)CEnumerator.LiveCommentSessionResourceType.Producer).ToString(), CEnumerator.DBManager.DBOperators.Equal);


                // iPublishRowCount works as a flag: it is 1 when the caller is a producer of the
                // session and 0 otherwise. Only non-producers go through the two query checks
                // below.
                if (oDBManager.GetRowCount("LIVE_COMMENT_SESSION_RESOURCES", "SESSION_ID", oDataSet) > 0)
                    iPublishRowCount = 1;


                if (iPublishRowCount == 0)
                {
                    dsLiveCommentData = new DataSet();
                    sParmValues = new List<string>();
                    sParmValues.Add(iSessionId.ToString());

                    // For a non-producer, any row returned by the
                    // LiveCommentingGetFileIdsForConsolidatedEntry query blocks the request with
                    // message 476.
                    dsLiveCommentData = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.Tasks.LiveCommentingGetFileIdsForConsolidatedEntry, sParmValues), false);
                    if (dsLiveCommentData != null && dsLiveCommentData.Tables.Count > 0 && dsLiveCommentData.Tables[0].Rows.Count > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 476), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                        return eRetCode;
                    }

                    dsLiveCommentData = new DataSet();
                    sParmValues = new List<string>();
                    sParmValues.Add(iSessionId.ToString());

                    // This check is the reverse of the one above: an empty first table blocks the
                    // request with message 478. A null result, or one with no tables, passes this
                    // check.
                    dsLiveCommentData = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.Tasks.LiveCommetingPositionFileId, sParmValues), false);
                    if (dsLiveCommentData != null && dsLiveCommentData.Tables.Count > 0 && dsLiveCommentData.Tables[0].Rows.Count == 0)
                    {

                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 478), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                        return eRetCode;

                    }

                }

                // This uses the same filter as the producer check but without the resource type,
                // so it counts any resource row the caller has in the session. A caller with none
                // gets message 477, producers included only if they somehow have no row.
                oDataSet = new DataSet();
                CSQLManager.MakeParm(ref oDataSet, "SESSION_ID", CEnumerator.DBManager.DataTypes.Int, iSessionId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDataSet, "USER_ID", CEnumerator.DBManager.DataTypes.Int, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                if (oDBManager.GetRowCount("LIVE_COMMENT_SESSION_RESOURCES", "SESSION_ID", oDataSet) < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 477), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    return eRetCode;

                }

                // Any activity with OPERATION_ID 0 whose FILE_TYPE is neither IO_Document nor
                // Document rejects the whole request with message 122. Activities with any other
                // operation id skip this type check.
                if (oLiveCommentSessions.LiveCommentSessionActvities.Where(x => x.FILE_TYPE != (int)CEnumerator.FileType.IO_Document && x.FILE_TYPE != (int)CEnumerator.FileType.Document && x.OPERATION_ID == 0).ToList().Count > 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 122), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    return eRetCode;

                }


                // Links are keyed as "FILE_ID-COMMENT_FILE_ID" strings, so new creates, existing
                // rows and deletes can be compared as plain strings. For example, FILE_ID 12 and
                // COMMENT_FILE_ID 40 give "12-40". Only IO_Document creates are taken here.
                sLiLcsaFileIdCommetFileIdList = (from x in oLiveCommentSessions.LiveCommentSessionActvities where x.OPERATION_ID == (int)CEnumerator.CRUDOperations.Create && x.FILE_TYPE == (int)CEnumerator.FileType.IO_Document select string.Concat(x.FILE_ID, "-", x.COMMENT_FILE_ID)).ToList();
                // Only the FILE_ID part of each IO_Document create is kept; it is used below to
                // find existing rows on the same file.
                iLiCreateFileIds = (from x in oLiveCommentSessions.LiveCommentSessionActvities where x.OPERATION_ID == (int)CEnumerator.CRUDOperations.Create && x.FILE_TYPE == (int)CEnumerator.FileType.IO_Document select Convert.ToInt32(x.FILE_ID)).ToList();

                if (sLiLcsaFileIdCommetFileIdList != null && sLiLcsaFileIdCommetFileIdList.Count > 0)
                {
                    dsLiveCommentData = new DataSet();
                    sParmValues = new List<string>();
                    sParmValues.Add(iSessionId.ToString());

                    dsLiveCommentData = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.Tasks.FetchRemainingLiveCommentSessionActivities, sParmValues), false);

                    if (dsLiveCommentData != null && dsLiveCommentData.Tables.Count > 0 && dsLiveCommentData.Tables[0].Rows.Count > 0)
                    {
                        // The existing linkage set is built only from IO_Document rows. Field<int>
                        // throws on a null or non-int column, and that exception ends in the catch
                        // block as message 1.
                        sLiExistingCommentLinkage = (from DataRow x in dsLiveCommentData.Tables[0].AsEnumerable().Where(x => x.Field<int>("FILE_TYPE") == (int)CEnumerator.FileType.IO_Document) select string.Concat(x.Field<int>("FILE_ID"), "-", x.Field<int>("COMMENT_FILE_ID"))).ToList();

                        if (sLiExistingCommentLinkage != null && sLiExistingCommentLinkage.Count > 0)
                        {
                            // Deletes in the request are taken for any file type. Subtracting them
                            // from the existing links leaves the links that remain in force after
                            // this request.
                            sLiPublicationCommentList = (from x in oLiveCommentSessions.LiveCommentSessionActvities where x.OPERATION_ID == (int)CEnumerator.CRUDOperations.Delete select string.Concat(x.FILE_ID, "-", x.COMMENT_FILE_ID)).ToList();

                            if (sLiPublicationCommentList != null && sLiPublicationCommentList.Count > 0)
                                sLiRemainingConsolidated = sLiExistingCommentLinkage.Except(sLiPublicationCommentList).ToList();
                            else
                                sLiRemainingConsolidated = sLiExistingCommentLinkage;

                            // A conflict is an existing row whose link survives and whose FILE_ID
                            // is also being created in this request. For example, with remaining
                            // {"12-41"} and a create for FILE_ID 12, row 12/41 matches and the
                            // request fails with message 480.
                            if (dsLiveCommentData.Tables[0].AsEnumerable().Where(x => sLiRemainingConsolidated.Contains(string.Concat(x.Field<int>("FILE_ID"), "-", x.Field<int>("COMMENT_FILE_ID"))) && iLiCreateFileIds.Contains(x.Field<int>("FILE_ID"))).ToList().Count > 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 480), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                                return eRetCode;
                            }

                        }

                    }

                }


                // This is reached only after every check has passed.
                if (bSucceeded)
                    eRetCode = CEnumerator.ReturnCode.Success;

            }
            catch (Exception e)
            {
                // Any exception becomes message 1 carrying the exception text, and the method then
                // returns NotAssigned.
                sParmValues = new List<string>();
                sParmValues.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1, sParmValues), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodExit);
                oDiagnostics = null;
                oDBManager = null;
                sParmValues = null;
                dsLiveCommentData = null;
                oDataSet = null;
                alDataSqlParms = null;
                sLiExistingCommentLinkage = null;
                sLiPublicationCommentList = null;
            }

            return eRetCode;

        }



        /// <summary>
        /// Returns Success when the request has no OBJECT_ID ids or when the query finds no rows
        /// for them. Otherwise it adds one message per returned row and returns NotAssigned. A null
        /// request gives message 2.
        /// </summary>
        public CEnumerator.ReturnCode PreValidateLiveCommentSession(DataRequest oDataRequest)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eRetCode = CEnumerator.ReturnCode.NotAssigned;

            CDBManager oDBManager = null;
            List<string> sParmValues = null;
            bool bSucceeded = true;
            int iSessionId = -1;
            List<string> alDataSqlParms = null;
            DataSet dsLiveCommentData = null;
            List<int> lLiSessionIds;
            int iFileIdInLiveSession = -1;
            int iFileType = -1;


            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEntry);
                oDBManager = new CDBManager(ref moBaton);


                if (oDataRequest == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    return eRetCode;
                }

                List<int> fileIds = new List<int>();
                lLiSessionIds = new List<int>();

                // Each property named OBJECT_ID, in any letter case, has its value read as a list
                // of integers and appended. Several such properties therefore combine into one id
                // list.
                for (int i = 0; i < oDataRequest.objectProperties.Count; i++)
                {
                    if (oDataRequest.objectProperties[i].PROPERTY is string && (oDataRequest.objectProperties[i].PROPERTY).ToUpper() == "OBJECT_ID")
                    {
                        if (oDataRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                        {
                            lLiSessionIds.AddRange(oDataRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<int>>());
                        }
                    }
                }
                if (lLiSessionIds != null && lLiSessionIds.Count > 0)
                {
                    List<Wrench_Shared.SubObject> lLiLinkedSessions = new List<Wrench_Shared.SubObject>();
                    Wrench_Shared.SubObject loLinkedSession = new Wrench_Shared.SubObject();
                    dsLiveCommentData = new DataSet();
                    sParmValues = new List<string>();
                    // The ids are passed as one comma-joined string, so [5, 9] becomes "5,9". The
                    // Open status value follows as the second parameter of the
                    // LiveCommentingCheckLinkApproveLifecycle query.
                    sParmValues.Add(string.Join(",", lLiSessionIds));
                    sParmValues.Add(((int)CEnumerator.LiveCommentSessionStatus.Open).ToString());

                    dsLiveCommentData = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.Tasks.LiveCommentingCheckLinkApproveLifecycle, sParmValues), false);
                    if (dsLiveCommentData != null && dsLiveCommentData.Tables.Count > 0 && dsLiveCommentData.Tables[0].Rows.Count > 0)
                    {
                        // Every returned row is reported before the method returns, so the caller
                        // sees all conflicting sessions rather than only the first.
                        for (int i = 0; i < dsLiveCommentData.Tables[0].Rows.Count; i++)
                        {
                            // A fresh single-item list is built for each row, so each message
                            // carries only its own object: its id, type and OBJECT_NO.
                            lLiLinkedSessions = new List<Wrench_Shared.SubObject>();
                            loLinkedSession = new Wrench_Shared.SubObject();
                            // When int.TryParse fails it sets its out value to 0, so an unparsable
                            // SESSION_ID, OBJECT_ID or OBJECT_TYPE is reported as 0.
                            int.TryParse(dsLiveCommentData.Tables[0].Rows[i]["SESSION_ID"].ToString(), out iSessionId);
                            int.TryParse(dsLiveCommentData.Tables[0].Rows[i]["OBJECT_ID"].ToString(), out iFileIdInLiveSession);
                            int.TryParse(dsLiveCommentData.Tables[0].Rows[i]["OBJECT_TYPE"].ToString(), out iFileType);
                            loLinkedSession.SubObjectId = iFileIdInLiveSession;
                            loLinkedSession.SubObjectType = iFileType;
                            loLinkedSession.SubObjectDesc = dsLiveCommentData.Tables[0].Rows[i]["OBJECT_NO"].ToString();
                            lLiLinkedSessions.Add(loLinkedSession);
                            // Message 473 is tied to the row's session id and SESSION_NAME, with
                            // the linked object list attached as its last argument.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 473), "Failed to Create Live commenting", (int)CEnumerator.Modules.Document, iSessionId, dsLiveCommentData.Tables[0].Rows[i]["SESSION_NAME"].ToString(), (int)CEnumerator.MessageType.Error, CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 473).Code, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NotAssigned, lLiLinkedSessions);
                        }
                        return eRetCode;
                    }
                }

                // This is reached when no OBJECT_ID ids were found or the query returned no rows.
                if (bSucceeded)
                    eRetCode = CEnumerator.ReturnCode.Success;

            }
            catch (Exception e)
            {
                // As in the validation method above, any exception becomes message 1 with its
                // text, and the method returns NotAssigned.
                sParmValues = new List<string>();
                sParmValues.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1, sParmValues), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodExit);
                oDiagnostics = null;
                oDBManager = null;
                sParmValues = null;
                dsLiveCommentData = null;
                alDataSqlParms = null;
            }

            return eRetCode;


        }
    }
}
