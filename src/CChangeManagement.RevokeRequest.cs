/*
 * Revokes item requests under a change request. The public entry point first runs a validation
 * pass over the change request and its listed requests, and it writes anything only when that pass
 * reports success. Validation reads the change request's status, then for each request reads its
 * status, object type, object id and checkout flags, and applies a separate check for documents,
 * BOM sets and parts. Both methods report problems by appending messages to the shared moBaton
 * message list and signal the outcome only through the returned code, so callers must read
 * moBaton.Messages for the reasons.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.ChangeManagement;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_MessageBank.CMsgManager;
using static Wrench_SQLBank.CSQLManager;
using static Wrench_Utilities.CCommonTasks;
using static Wrench_Utilities.CDBManager;
using static Wrench_Utilities.CDiagnostics;


#endregion Namespaces

namespace PelvaNix
{
    public partial class CChangeManagement
    {
        #region Functions

        #region Private Functions

        /// <summary>
        /// Returns SUCCESS only when no check has cleared lbSuccess. Most checks record a message
        /// and keep going, so one call can gather several problems. A missing document, BOM set or
        /// part record, or an unrecognised object type, stops validation at once and leaves later
        /// requests unchecked.
        /// </summary>
        private CEnumerator.ReturnCode ValidateRevokeRequest(CRRequests oCRRequestProcess)
        {
            // Starts as FAILURE so every early return and the exception path report failure
            // without further assignment.
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.FAILURE;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);  
            CDBManager oDBManager = null;
            List<string> lsMessageDetails = null;
            DataSet odsFields = null;
            bool lbSuccess = true;
            int liBatonId = 0;
            List<string> oSqlParams = null;
            List<string> oSQLs = null;
            DataSet odsGetRequestStatus = null;
            int liRequestStatus = -1;
            int liObjectType = -1;
            int liRequestCount = 0;
            int liRequestId = 0;
            int liDocCheckout = -1;
            int liPartId = -1;
            int liObjectId = 0;
            DataSet odsGetRecord = null;
            DataSet odsRequestStatusAndObjectType = null;
            DataSet odsRequestResults = null;


            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);
                oDBManager = new CDBManager(ref moBaton);

                if (oCRRequestProcess == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHANGEMANAGEMENT, (int)CEnumerator.ErrorMessages.NULL_INSTANCE_FOR_CLASS, null, 1));
                    return oReturnCode;
                }
                oSQLs = new List<string>();
                odsFields = new DataSet();
                // The change request id is parsed from its string form; if parsing fails,
                // liBatonId stays 0 and the lookup below runs for id 0.
                int.TryParse(oCRRequestProcess.CR_ID.ToString(), out liBatonId);

                oSqlParams = new List<string>();
                oSqlParams.Add(liBatonId.ToString());
                oSQLs.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.CHANGEMANAGEMENT, (int)CSQLEnum.CHANGE_REQUEST.ID, oSqlParams));
                odsGetRequestStatus = oDBManager.GetData(oSQLs, false);

                // A null result or an empty first table means the change request id does not
                // exist; unlike the status check below, this returns immediately.
                if (odsGetRequestStatus == null || (odsGetRequestStatus != null && odsGetRequestStatus.Tables.Count > 0 && odsGetRequestStatus.Tables[0].Rows.Count == 0))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHANGEMANAGEMENT, (int)CEnumerator.ErrorMessages.INVALID_CR_NO, null, 1));
                    lbSuccess = false;
                    return oReturnCode;
                }
                int.TryParse(odsGetRequestStatus.Tables[0].Rows[0]["STATUS"].ToString(),out liRequestStatus);
                // A completed, cancelled or force-closed change request cannot have requests
                // revoked. lbSuccess is cleared, but the loop still runs so request-level messages
                // are added too.
                if (liRequestStatus == (int)CCommon.ChangeManagementRequest_Status.COMPLETED || liRequestStatus == (int)CCommon.ChangeManagementRequest_Status.CANCELLED || liRequestStatus == (int)CCommon.ChangeManagementRequest_Status.FORCECLOSED)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHANGEMANAGEMENT, (int)CEnumerator.ErrorMessages.INVALID_CR_FOR_REVOKING, null, 1));
                    lbSuccess = false;
                }
               
                // With an empty request list the loop is skipped and the result rests only on the
                // change request checks above.
                liRequestCount = oCRRequestProcess.cRRequestList.Count;
                for(int liCount =0; liCount < liRequestCount; liCount++)
                {
                    oSQLs = new List<string>();
                    int.TryParse(oCRRequestProcess.cRRequestList[liCount].REQUEST_ID.ToString(), out liRequestId);
                    odsFields = new DataSet();

                    odsRequestStatusAndObjectType = new DataSet();
                    oSqlParams = new List<string>();
                    oSqlParams.Add(liBatonId.ToString());
                    oSqlParams.Add(liRequestId.ToString());
                    oSQLs.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.CHANGEMANAGEMENT, (int)CSQLEnum.CHANGE_REQUEST.STATUS_GET, oSqlParams));
                    odsRequestResults = oDBManager.GetData(oSQLs, false);

                    // A missing result for a request clears lbSuccess without adding a message and
                    // skips the remaining checks for that request.
                    if (odsRequestResults == null || (odsRequestResults != null && odsRequestResults.Tables.Count == 0))
                    {
                        lbSuccess = false;
                        continue;
                    }
                    
                    ///check for requestset docchecout status
                    oSQLs = new List<string>();
                    // Reuses oSqlParams from the status query, so this query also receives the
                    // change request id followed by the request id.
                    oSQLs.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.CHANGEMANAGEMENT, (int)CSQLEnum.CHANGE_REQUEST.OBJECT_CHECKOUT_STATUS_GET, oSqlParams));
                    odsRequestStatusAndObjectType= oDBManager.GetData(oSQLs, false);

                    if (odsRequestStatusAndObjectType == null || (odsRequestStatusAndObjectType != null && odsRequestStatusAndObjectType.Tables.Count == 0))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHANGEMANAGEMENT, (int)CEnumerator.ErrorMessages.NO_OBJECTS_FOUND_TO_REVOKE, null, 1));
                        lbSuccess = false;
                    }

                    // Any row flagged IS_CHECKEDOUT=1 blocks the revoke. For example, if two of
                    // three linked objects are checked out, the message is still added only once
                    // for this request.
                    if (odsRequestStatusAndObjectType != null &&  odsRequestStatusAndObjectType.Tables[0].Select("IS_CHECKEDOUT=1").Count()>0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHANGEMANAGEMENT, (int)CEnumerator.ErrorMessages.CHECK_OBJECT_STATUS_FOR_REVOKING, null, 1));
                        lbSuccess = false;
                    }

                    // Only the first row of the status result is read; each TryParse writes 0 into
                    // its variable when the column value does not parse.
                    int.TryParse(odsRequestResults.Tables[0].Rows[0]["REQUEST_STATUS"].ToString(), out liRequestStatus);
                    int.TryParse(odsRequestResults.Tables[0].Rows[0]["OBJECT_TYPE"].ToString(), out liObjectType);
                    int.TryParse(odsRequestResults.Tables[0].Rows[0]["OBJECT_ID"].ToString(), out liObjectId);

                    // Declined or completed requests are already finished and cannot be revoked.
                    if (liRequestStatus == (int)CCommon.ChangeManagementObject_RequestStatus.DECLINED|| liRequestStatus == (int)CCommon.ChangeManagementObject_RequestStatus.COMPLETED)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHANGEMANAGEMENT, (int)CEnumerator.ErrorMessages.INVALID_REQUEST_ID_FOR_REVOKING, null, 1));
                        lbSuccess = false;
                    }

                    // Documents, BOM sets and parts each get their own permission and record
                    // checks; any other object type ends validation with FAILURE and no message.
                    if (liObjectType == (int)CCommon.Objects.DOCUMENT)
                    {
                        CSecurity oSecurity = new CSecurity(ref moBaton);
                        // A zero result from the WRITE permission check clears lbSuccess; no
                        // message is added here.
                        if (oSecurity.CheckSecurity<CEnumerator.Document.Security>(CEnumerator.Objects.DOCUMENT, liObjectId, CEnumerator.Document.Security.WRITE, moBaton.msLoginName) == 0)
                        {
                            lbSuccess = false;
                        }

                        odsGetRecord = new DataSet();
                        // Builds a single-condition filter, IDOC_ID equal to the object id, for
                        // the DOC_STATUS lookup.
                        CSQLManager.MakeParm(ref odsGetRecord, "IDOC_ID", CEnumerator.DBManager.DataTypes.INTEGER, liObjectId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        // A failed lookup is treated as an unknown document id and ends validation
                        // immediately.
                        if (oDBManager.GetFieldValue<int>("DOC_INFO", "DOC_STATUS", ref liDocCheckout, odsGetRecord) == CEnumerator.ReturnCode.FAILURE)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, (int)CEnumerator.ErrorMessages.INVALID_DOCUMENT_ID, null, 1));
                            lbSuccess = false;
                            return oReturnCode;
                        }
                        // Only a DOC_STATUS of 0 lets the document be revoked; any other value
                        // adds an invalid-status message.
                        if (liDocCheckout != 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHANGEMANAGEMENT, (int)CEnumerator.ErrorMessages.INVALID_DOCUMENT_STATUS, null, 1));
                            lbSuccess = false;
                        }
                    }
                    else if(liObjectType == (int)CCommon.Objects.BOM_SET) 
                    {
                        
                        odsGetRecord = new DataSet();
                        oSqlParams = new List<string>();
                        oSQLs = new List<string>();
                        oSqlParams.Add(liObjectId.ToString());
                        // Runs the BOM set detail query with only the object id; a null result or
                        // one with no tables is treated as an invalid BOM set id and ends
                        // validation.
                        oSQLs.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BOMSET, (int)CSQLEnum.BOM_SET.GET_DETAILS_BY_STATUS, oSqlParams));
                        odsGetRecord = oDBManager.GetData(oSQLs, false);
                        if (odsGetRecord == null || (odsGetRecord != null && odsGetRecord.Tables.Count == 0))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHANGEMANAGEMENT, (int)CEnumerator.ErrorMessages.INVALID_BOMSET_ID, null, 1));
                            lbSuccess = false;
                            return oReturnCode;
                        }

                        CSecurity oSecurity = new CSecurity(ref moBaton);
                        // BOM set permissions are checked against the PART object with the same
                        // object id, and anything short of FULL access for BOMSET clears lbSuccess
                        // without a message.
                        if (oSecurity.CheckSecurity<CEnumerator.Part.Security>(CEnumerator.Objects.PART, liObjectId, CEnumerator.Part.Security.BOMSET, moBaton.msLoginName) != CEnumerator.SecurityAccess.FULL)
                        {
                            lbSuccess = false;
                        }

                    }
                    else if (liObjectType == (int)CCommon.Objects.PART)
                    {
                        CSecurity oSecurity = new CSecurity(ref moBaton);
                        // Parts need FULL access on READ_EDIT; a lesser level clears lbSuccess
                        // without a message.
                        if (oSecurity.CheckSecurity<CEnumerator.Part.Security>(CEnumerator.Objects.PART, liObjectId, CEnumerator.Part.Security.READ_EDIT, moBaton.msLoginName) != CEnumerator.SecurityAccess.FULL)
                        {
                            lbSuccess = false;
                        }

                        odsGetRecord = new DataSet();
                        CSQLManager.MakeParm(ref odsGetRecord, "PART_ID", CEnumerator.DBManager.DataTypes.INTEGER, liObjectId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        // The GENO_KEY lookup on PART_MASTER acts as an existence check: failure
                        // means the part id is invalid, and validation stops.
                        if (oDBManager.GetFieldValue<int>("PART_MASTER", "GENO_KEY", ref liPartId, odsGetRecord) == CEnumerator.ReturnCode.FAILURE)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHANGEMANAGEMENT, (int)CEnumerator.ErrorMessages.INVALID_PART_ID, null, 1));
                            lbSuccess = false;
                            return oReturnCode;
                        }
                    }
                    else
                    {
                        // An object type other than document, BOM set or part ends validation with
                        // FAILURE and no message.
                        lbSuccess = false;
                        return oReturnCode;
                    }
                }
                // Reached only when no early return fired; success requires that the change
                // request check and every request's checks left lbSuccess true.
                if(lbSuccess)
                {
                    oReturnCode = CEnumerator.ReturnCode.SUCCESS;
                }
                return oReturnCode;

            }
            catch (Exception oEx)
            {
                // Any exception is turned into a system-exception message carrying its text, and
                // the method returns FAILURE instead of rethrowing.
                lsMessageDetails = new List<string>();
                lsMessageDetails.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHANGEMANAGEMENT, (int)CEnumerator.SystemMessages.SYSTEM_EXCEPTION, lsMessageDetails, 1));
                return oReturnCode;
            }
            finally
            {
                // Runs on every exit path, including early returns, so each START diagnosis is
                // matched by a STOP.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.STOP);
                oDiagnostics = null;
                oDBManager = null;
                odsFields = null;
                lsMessageDetails = null;
                oSqlParams = null;
                oSQLs = null;
                odsGetRecord = null;
                odsGetRequestStatus = null;
                odsRequestResults = null;
                odsRequestStatusAndObjectType = null;
            }
        }
        #endregion Private Functions

        #region Public Functions

        /// <summary>
        /// Revokes every request in oCRRequestProcess.cRRequestList in one batch. Nothing is
        /// written unless validation passes, and the result is SUCCESS only when at least one
        /// statement was built and ExecuteSQL reports success.
        /// </summary>
        public CEnumerator.ReturnCode RevokeRequest(CRRequests oCRRequestProcess)
        {
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.FAILURE;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> lsMessageDetails = null;
            List<string> oSQLs = null;
            CTools oTools = null;
            string lsSetStatement = string.Empty;
            List<string> oSqlParams = null;
            int liCRId = 0;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);
                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);

                // Checked here as well so a null argument is rejected before validation is called.
                if (oCRRequestProcess == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHANGEMANAGEMENT, (int)CEnumerator.ErrorMessages.NULL_INSTANCE_FOR_CLASS, null, 1));
                    return oReturnCode;
                }

                // Validation has already added its messages to moBaton, so this path returns
                // FAILURE without adding one.
                if(ValidateRevokeRequest(oCRRequestProcess)== CEnumerator.ReturnCode.FAILURE)
                {
                    return oReturnCode;
                }

                oSQLs = new List<string>();
                CWorkflow oWorkflow = new CWorkflow(ref moBaton);
                DataSet odsFields = new DataSet();
                // A CR_ID that does not parse becomes 0, and that 0 is the id used in every
                // statement below.
                int.TryParse(oCRRequestProcess.CR_ID.ToString(),out liCRId);

               
                // Each request adds two statements, an update followed by an object delete. For
                // example, three requests yield six statements in the order update1, delete1,
                // update2, delete2, update3, delete3.
                for(int liIndex = 0; liIndex < oCRRequestProcess.cRRequestList.Count; liIndex++)
                {
                    // A fresh DataSet per request keeps one request's remarks from carrying into
                    // the next request's SET clause.
                    odsFields = new DataSet();
                    // Revoking resets the request status to CREATED and records the revoke time,
                    // to the second, and the current user id.
                    CSQLManager.MakeParm(ref odsFields, "REQUEST_STATUS", CEnumerator.DBManager.DataTypes.INTEGER, ((int)CCommon.ChangeManagementObject_RequestStatus.CREATED).ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref odsFields, "REVOKED_ON", CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(CEnumerator.TimeAccuracy.SECOND), CEnumerator.DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref odsFields, "REVOKED_BY", CEnumerator.DBManager.DataTypes.INTEGER, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    // REVOKED_REMARKS is set only when COMMENTS is not null, so a request without
                    // comments leaves that column out of the SET clause.
                    if(oCRRequestProcess.cRRequestList[liIndex].COMMENTS != null)
                    {
                        CSQLManager.MakeParm(ref odsFields, "REVOKED_REMARKS", CEnumerator.DBManager.DataTypes.TEXT, oCRRequestProcess.cRRequestList[liIndex].COMMENTS.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    }

                    // The SET clause is built from the collected fields, with the client time zone
                    // passed along.
                    lsSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, odsFields);
                    oSqlParams = new List<string>();
                    oSqlParams.Add(lsSetStatement);
                    oSqlParams.Add(liCRId.ToString());
                    oSqlParams.Add(oCRRequestProcess.cRRequestList[liIndex].REQUEST_ID.ToString());
                    // Both statements are built from the same parameter list: the SET clause, then
                    // the change request id, then the request id.
                    oSQLs.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.CHANGEMANAGEMENT, (int)CSQLEnum.CHANGE_REQUEST.REQUEST_UPDATE, oSqlParams));
                    oSQLs.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.CHANGEMANAGEMENT, (int)CSQLEnum.CHANGE_REQUEST.OBJECTS_DELETE, oSqlParams));
                }

                // With an empty request list no statement is built, and the method returns FAILURE
                // even though validation succeeded.
                if (oSQLs.Count > 0)
                {

                    // All queued statements go to ExecuteSQL in a single call; on failure, FAILURE
                    // is returned without adding a message here.
                    if (oDBManager.ExecuteSQL(oSQLs) != CEnumerator.ReturnCode.SUCCESS)
                    {
                        return oReturnCode;
                    }

                    oReturnCode = CEnumerator.ReturnCode.SUCCESS;
                }

                return oReturnCode;
            }
            catch (Exception oEx)
            {
                // Exceptions become a system-exception message with the exception text and a
                // FAILURE result.
                lsMessageDetails = new List<string>();
                lsMessageDetails.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHANGEMANAGEMENT, (int)CEnumerator.SystemMessages.SYSTEM_EXCEPTION, lsMessageDetails, 1));
                return oReturnCode;
            }
            finally
            {
                // Stops diagnostics on every exit path, including the early returns above.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.STOP);
                oDiagnostics = null;
                oDBManager = null;
                oSQLs = null;
                lsMessageDetails = null;
                oTools = null;
                oSqlParams = null;
            }
        }
        
        #endregion Public Functions

        #endregion Functions
    }
}
