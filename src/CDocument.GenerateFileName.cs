/*
 * Holds two document operations that share the class's moBaton context and report problems by
 * adding messages to moBaton.Messages rather than by throwing. GenerateFileName reads a file-name
 * rule from one stored query and feeds it, with an object id taken from the request's property
 * list, into a second query whose result it returns. BulkFileUpload runs ValidateBulkFileUpload
 * first and calls ManageFile only when every check passes. Each method brackets its work with
 * CDiagnostics Start and End calls, and the finally blocks make End run on early returns as well.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Wrench_DataContract.Document;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CDocument
    {
        /// <summary>
        /// Returns the DataResponse from the file-name details query. On bad input or an exception
        /// it returns the empty DataResponse created at the start and leaves the cause in
        /// moBaton.Messages. ProcessStatus is set to -1 on parameter errors and to 1 on success,
        /// and the catch block does not change it.
        /// </summary>
        public DataResponse GenerateFileName(DataRequest oGenerateFileNameDataRequest)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataResponse oFileNameDetailsResponse = null;
            CDBManager odbMgr = null;
            List<string> oParms = null;
            string sFileNameRule = string.Empty;
            string sSQL = null;
            DataSet ods = null;
            long lDocTypeId = 0;
            long lDocId = 0;
            Dictionary<string, string> oSQLDict = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // Created before any check, so every early return hands back a non-null response.
                oFileNameDetailsResponse = new DataResponse();

                if (oGenerateFileNameDataRequest == null || oGenerateFileNameDataRequest.objectProperties == null)
                {
                    #region ERROR_IN_PARM
                    var oMsg = CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 2, null, 1);
                    moBaton.Messages.Add(oMsg, "", -1, -1, "", 1, default(int?), CEnumerator.MessageType.ERROR, default(int?), CEnumerator.ReturnCode.UnHandledException, null);
                    moBaton.Messages.ProcessStatus = -1;
                    #endregion
                    return oFileNameDetailsResponse;
                }

                odbMgr = new CDBManager(ref moBaton);

                // Later entries with the same property name overwrite earlier ones, and an absent
                // property leaves its variable at 0. PROPERTY_VALUE must hold a boxed long,
                // because `is long` does not match a boxed int, so an int value is ignored.
                for (int counter = 0; counter < oGenerateFileNameDataRequest.objectProperties.Count; counter++)
                {
                    // The `is string` test also excludes a null PROPERTY before ToUpper is called.
                    // The match is case-insensitive, so "object_id" is accepted too.
                    if ((oGenerateFileNameDataRequest.objectProperties[counter].PROPERTY is string && oGenerateFileNameDataRequest.objectProperties[counter].PROPERTY.ToUpper() == "OBJECT_ID") && (oGenerateFileNameDataRequest.objectProperties[counter].PROPERTY_VALUE is long))
                    {
                        // The OBJECT_ID value is stored in lDocTypeId.
                        lDocTypeId = (long)oGenerateFileNameDataRequest.objectProperties[counter].PROPERTY_VALUE;
                    }

                    if ((oGenerateFileNameDataRequest.objectProperties[counter].PROPERTY is string && oGenerateFileNameDataRequest.objectProperties[counter].PROPERTY.ToUpper() == "OBJECT_TYPE") && (oGenerateFileNameDataRequest.objectProperties[counter].PROPERTY_VALUE is long))
                    {
                        // The OBJECT_TYPE value is stored in lDocId.
                        lDocId = (long)oGenerateFileNameDataRequest.objectProperties[counter].PROPERTY_VALUE;
                    }
                }

                // Only negative values are rejected. Zero passes, including the case where neither
                // property was supplied.
                if (lDocTypeId < 0 || lDocId < 0)
                {
                    #region ERROR_IN_PARM
                    var oMsg = CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 2, null, 1);
                    moBaton.Messages.Add(oMsg, "", -1, -1, "", 1, default(int?), CEnumerator.MessageType.ERROR, default(int?), CEnumerator.ReturnCode.UnHandledException, null);
                    moBaton.Messages.ProcessStatus = -1;
                    #endregion
                    return oFileNameDetailsResponse;
                }

                // Query 415 takes no parameters, and only the RULE_TEXT column of its first row is
                // used.
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENT, 415);
                ods = odbMgr.GetData(sSQL, false);

                if (ods != null && ods.Tables.Count > 0 && ods.Tables[0].Rows.Count > 0)
                {
                    // When the query returns no rows, sFileNameRule stays an empty string and is
                    // still passed to query 414.
                    sFileNameRule = ods.Tables[0].Rows[0]["RULE_TEXT"].ToString();
                }

                oSQLDict = new Dictionary<string, string>();

                // The details query is added only when the OBJECT_TYPE value is 0. For any other
                // value the dictionary passed to GetData is empty.
                if (lDocId == 0)
                {
                    oParms = new List<string>();
                    oParms.Add(sFileNameRule);
                    // Parameter order is rule text first, then the OBJECT_ID value. For example,
                    // OBJECT_ID 12 with OBJECT_TYPE 0 gives [rule, "12"].
                    oParms.Add(lDocTypeId.ToString());
                    oSQLDict.Add("FILE_NAME_DETAILS", CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENT, 414, oParms));
                }

                oFileNameDetailsResponse = new DataResponse();
                // Replaces the response created just above with the one GetData builds from the
                // keyed query dictionary.
                oFileNameDetailsResponse = odbMgr.GetData(oSQLDict, false, null);
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception ex)
            {
                List<string> oParam = new List<string>();
                oParam.Add(ex.Message);
                // Message 1 of the DOCUMENT module is built with the exception text as its only
                // parameter.
                var oMsg = CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 1, oParam, 1);
                #region ERROR_IN_BL
                moBaton.Messages.Add(oMsg, "", -1, -1, "", 1, default(int?), CEnumerator.MessageType.ERROR, default(int?), CEnumerator.ReturnCode.UnHandledException, null);
                #endregion
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                odbMgr = null;
                oParms = null;
            }

            return oFileNameDetailsResponse;
        }

        /// <summary>
        /// Returns Success only when ValidateBulkFileUpload and ManageFile both return Success.
        /// Every other path returns UnHandledException, with any explanation left in
        /// moBaton.Messages.
        /// </summary>
        public CEnumerator.ReturnCode BulkFileUpload(BulkFileUpload bulkFileUpload)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.UnHandledException;
            string sTempFilePath = string.Empty;
            string sFileName = string.Empty;
            int iFileId = -1;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                CDBManager odbMgr = new CDBManager(ref moBaton);

                if (bulkFileUpload == null)
                {
                    var oMsg = CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 2, null, 1);
                    moBaton.Messages.Add(oMsg, "", -1, -1, "", 1, default(int?), CEnumerator.MessageType.ERROR, default(int?), CEnumerator.ReturnCode.UnHandledException, null);
                    return eReturnCode;
                }

                // ValidateBulkFileUpload returns only UnHandledException or Success, so this test
                // is the same as checking for anything but Success. The validator adds its own
                // messages before returning.
                if (ValidateBulkFileUpload(bulkFileUpload) == CEnumerator.ReturnCode.UnHandledException)
                {
                    return eReturnCode;
                }

                sTempFilePath = bulkFileUpload.TEMP_FILE_URL;
                sFileName = bulkFileUpload.FILE_NAME_WITH_EXTENSION;
                iFileId = bulkFileUpload.FILE_ID;

                // An empty SOURCE_LOCATION is replaced with TEMP_FILE_URL on the caller's object,
                // so the change stays visible after this method returns.
                if (string.IsNullOrEmpty(bulkFileUpload.SOURCE_LOCATION) || bulkFileUpload.SOURCE_LOCATION.Length == 0)
                {
                    bulkFileUpload.SOURCE_LOCATION = bulkFileUpload.TEMP_FILE_URL;
                }

                // Passes the file id, the file name, the temporary path and the source location.
                // The remaining arguments are fixed literal values.
                if (ManageFile(iFileId, sFileName, sTempFilePath, bulkFileUpload.SOURCE_LOCATION, 0, "", -1, "", "", 0, 0, 0, null, -1, -1) != CEnumerator.ReturnCode.Success)
                {
                    return eReturnCode;
                }

                eReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // Only the exception text is recorded here, without the DOCUMENT module message
                // used elsewhere.
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
            }
            return eReturnCode;
        }
        #region INTERNAL
        #region BULK_UPLOAD
        /// <summary>
        /// Runs its checks in a fixed order and returns at the first failure, so at most one
        /// message is added per call. The order is: file name present, base name length, extension
        /// present, characters valid, the file's index row exists, the file is not already
        /// uploaded, and finally permission. Every return is UnHandledException except the
        /// privileged-login shortcut and the final success.
        /// </summary>
        private CEnumerator.ReturnCode ValidateBulkFileUpload(BulkFileUpload bulkFileUpload)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.UnHandledException;
            CDBManager odbMgrWriter = null;
            DataSet ods = null;
            List<string> oParam = null;
            bool isValid = true;
            CTools oTools = new CTools(ref moBaton);

            DataTable dtblFileProperties = null;
            int iUploadStatus = -1;
            CEnumerator.SecurityAccess eSecurity = CEnumerator.SecurityAccess.Null;
            CSecurity oSecurity = null;
            int iIDocId = 0;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                odbMgrWriter = new CDBManager(ref moBaton);

                if (bulkFileUpload == null)
                {
                    #region ERROR_IN_PARM
                    var oMsg = CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 2, null, 1);
                    moBaton.Messages.Add(oMsg, "", -1, -1, "", 1, default(int?), CEnumerator.MessageType.ERROR, default(int?), CEnumerator.ReturnCode.UnHandledException, null);
                    #endregion
                    return eReturnCode;
                }

                if (string.IsNullOrEmpty(bulkFileUpload.FILE_NAME_WITH_EXTENSION) || bulkFileUpload.FILE_NAME_WITH_EXTENSION.Length == 0)
                {
                    #region FILE_NAME_REQUIRED
                    var oMsg = CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 492, null, 1);
                    moBaton.Messages.Add(oMsg, "", -1, -1, "", 1, default(int?), CEnumerator.MessageType.ERROR, default(int?), CEnumerator.ReturnCode.UnHandledException, null);
                    #endregion
                    return eReturnCode;
                }

                // The limit applies to the name without its extension. "report.pdf" is measured as
                // "report", which is 6 characters.
                if (Path.GetFileNameWithoutExtension(bulkFileUpload.FILE_NAME_WITH_EXTENSION).Length > 255)
                {
                    #region FILE_NAME_EXCEEDS_255_CHARACTERS
                    var oMsg = CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 493, null, 1);
                    moBaton.Messages.Add(oMsg, "", -1, -1, "", 1, default(int?), CEnumerator.MessageType.ERROR, default(int?), CEnumerator.ReturnCode.UnHandledException, null);
                    #endregion
                    return eReturnCode;
                }

                // Path.GetExtension returns an empty string when the name has no dot or ends with
                // one, so "report" and "report." are both rejected here.
                if (Path.GetExtension(bulkFileUpload.FILE_NAME_WITH_EXTENSION).Length < 1)
                {
                    #region NO_EXTENSION_FOUND
                    var oMsg = CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 504, null, 1);
                    moBaton.Messages.Add(oMsg, "", -1, -1, "", 1, default(int?), CEnumerator.MessageType.ERROR, default(int?), CEnumerator.ReturnCode.UnHandledException, null);
                    #endregion
                    return eReturnCode;
                }

                // The character check is delegated to CTools.IsValidFilename.
                if (!oTools.IsValidFilename(bulkFileUpload.FILE_NAME_WITH_EXTENSION))
                {
                    #region INVALID_CHARACTERS_IN_FILE_NAME
                    var oMsg = CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 491, null, 1);
                    moBaton.Messages.Add(oMsg, "", -1, -1, "", 1, default(int?), CEnumerator.MessageType.ERROR, default(int?), CEnumerator.ReturnCode.UnHandledException, null);
                    #endregion
                    return eReturnCode;
                }

                ods = new DataSet();
                // Builds a one-parameter DataSet (FILE_ID equals the request's id) for the row
                // count that follows.
                CSQLManager.MakeParm(ref ods, "FILE_ID", CEnumerator.DBManager.DataTypes.INT, bulkFileUpload.FILE_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                if (odbMgrWriter.GetRowCount("FILE_INDEX", "FILE_ID", ods) < 1)
                {
                    #region INVALID_FILE
                    var oMsg = CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 243, null, 1);
                    moBaton.Messages.Add(oMsg, "", -1, -1, "", 1, default(int?), CEnumerator.MessageType.ERROR, default(int?), CEnumerator.ReturnCode.UnHandledException, null);
                    #endregion
                    return eReturnCode;
                }
                else
                {
                    dtblFileProperties = new DataTable();

                    // The properties row supplies UPLOAD_STATUS and IDOC_ID. A null or empty
                    // result is reported with the same message as a missing FILE_INDEX row.
                    dtblFileProperties = GetFileProperties(bulkFileUpload.FILE_ID);

                    if (dtblFileProperties == null || dtblFileProperties.Rows.Count < 1)
                    {
                        #region INVALID_FILE
                        var oMsg = CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 243, null, 1);
                        moBaton.Messages.Add(oMsg, "", -1, -1, "", 1, default(int?), CEnumerator.MessageType.ERROR, default(int?), CEnumerator.ReturnCode.UnHandledException, null);
                        #endregion
                        return eReturnCode;
                    }

                    // If either value does not parse, TryParse leaves 0 in the variable. A
                    // non-numeric UPLOAD_STATUS therefore does not count as uploaded, and a
                    // non-numeric IDOC_ID becomes document id 0 in the security check.
                    int.TryParse(dtblFileProperties.Rows[0]["UPLOAD_STATUS"].ToString(), out iUploadStatus);
                    int.TryParse(dtblFileProperties.Rows[0]["IDOC_ID"].ToString(), out iIDocId);

                    // Status 2 marks a file as already uploaded, and such a file is rejected with
                    // message 503.
                    if (iUploadStatus == 2)
                    {
                        #region ALREADY_UPLOADED
                        var oMsg = CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 503, null, 1);
                        moBaton.Messages.Add(oMsg, "", -1, -1, "", 1, default(int?), CEnumerator.MessageType.ERROR, default(int?), CEnumerator.ReturnCode.UnHandledException, null);
                        #endregion
                        return eReturnCode;
                    }
                }

                // "ADMIN" is matched exactly, while "SYSTEM" is matched in any case. Either login
                // skips the security check and returns Success straight away.
                if (moBaton.msLoginName == "ADMIN" || moBaton.msLoginName.ToUpper() == "SYSTEM")
                {
                    eReturnCode = CEnumerator.ReturnCode.Success;
                    return eReturnCode;
                }

                oSecurity = new CSecurity(ref moBaton);

                ods = new DataSet();
                // A fresh parameter set is built because the earlier one was used for the
                // FILE_INDEX count.
                CSQLManager.MakeParm(ref ods, "FILE_ID", CEnumerator.DBManager.DataTypes.INT, bulkFileUpload.FILE_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                // With no matching DOC_INFO row, the caller needs the BULK_DOCUMENT_UPLOAD right
                // on the document. Otherwise the caller needs the SHARED right. Both checks use
                // the IDOC_ID read from the file properties.
                if (odbMgrWriter.GetRowCount("DOC_INFO", "IDOC_ID", ods) < 1)
                {
                    eSecurity = oSecurity.CheckSecurity<CEnumerator.Document.Security>(CEnumerator.Objects.DOCUMENT, iIDocId, CEnumerator.Document.Security.BULK_DOCUMENT_UPLOAD, moBaton.msLoginName, false);
                }
                else
                {
                    eSecurity = oSecurity.CheckSecurity<CEnumerator.Document.Security>(CEnumerator.Objects.DOCUMENT, iIDocId, CEnumerator.Document.Security.SHARED, moBaton.msLoginName, false);
                }

                // A denied or unknown access result returns failure without adding a message in
                // this method.
                if (eSecurity != CEnumerator.SecurityAccess.Allowed)
                {
                    return eReturnCode;
                }

                if (isValid)
                {
                    eReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                // The exception is turned into DOCUMENT message 1, and the method still returns
                // UnHandledException because eReturnCode was not set to Success before the throw.
                oParam = new List<string>();
                oParam.Add(ex.Message);
                var oMsg = CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 1, oParam, 1);
                #region ERROR_IN_BL
                moBaton.Messages.Add(oMsg, "", -1, -1, "", 1, default(int?), CEnumerator.MessageType.ERROR, default(int?), CEnumerator.ReturnCode.UnHandledException, null);
                #endregion
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                odbMgrWriter = null;
                oParam = null;
                ods = null;
                oSecurity = null;

            }
            return eReturnCode;
        }
        #endregion
        #endregion
    }
}
