/*
 * Returns the comment-log detail for one workflow routing entry as a DataResponse. It reads the
 * routing id, operation id, send date and cycle from the request's property list. It looks up the
 * current user's workflow origin, then picks one comment query from the operation id and from
 * whether a cycle was given. If the first result row carries ids of stored message files, each
 * file is copied out of the vault and its text is placed in the ROUTING_COMMENTS or
 * RECEIVERS_COMMENTS column. Failures are recorded in moBaton messages and process status, and
 * nothing is thrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using System.IO;
using Newtonsoft.Json;
using Wrench_Radar;
using Wrench_FileManager;

namespace PelvaNix
{
    public partial class CWorkflow
    {
        /// <summary>
        /// This method is used to get the workflow comment log details
        /// </summary>
        /// <param name="ogetWFCommentLogDetailsRequest"></param>
        /// <returns></returns>
        public DataResponse GetWFCommentLogDetails(DataRequest ogetWFCommentLogDetailsRequest)
        {

            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager ioSQLConnection = null;
            CUtility ioBizUtility = null;
            List<string> lioMessageSubstituteText = null;
            List<string> lioParams = null;
            List<string> globalParams = null;
            DataResponse oDataResponse = null;

            string sDocument_ID = string.Empty;
            string sFilterClause = string.Empty;

            // The -1 defaults hold when a property is missing or has the wrong runtime type. For
            // _wfMaxCycle, -1 means no cycle was given and selects the unfiltered query; a value
            // above zero selects the by-id query; 0 or any other negative value adds no query at
            // all.
            long iDocument_ID = -1;
            long iModule_ID = -1;
            long _wfMaxCycle = -1;
            // sDateSend stays empty unless SENT_DATE arrives as a DateTime, so every template that
            // takes a date then gets an empty string in that position.
            DateTime dtSendDate = DateTime.MinValue;
            string sDateSend = string.Empty;
            CTools objTools = new CTools(ref moBaton);
            DataSet ioDbDataset = null;
            string wf_Origin_Code = string.Empty;
            int iWf_Origin = -1;

            string sSender_Id = string.Empty;

            DataSet ioDataSet = new DataSet();
            List<string> lioListSql = null;
            CUtility objUtility = new CUtility(ref moBaton);
            int iMessageFileId = -1;
            string sMessage = string.Empty;
            string sFilePath = string.Empty;
            string sDocStatus = string.Empty;
            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                ioSQLConnection = new CDBManager(ref moBaton);
                // A null request returns a null response with error status, before any property is
                // read.
                if (ogetWFCommentLogDetailsRequest == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW, 2, null));
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(CEnumerator.ProcessStatus.Error);
                    return oDataResponse;
                }
                // Names are matched after ToUpper, so case does not matter. A value is taken only
                // if its runtime type matches exactly: a ROUTING_ID sent as an int fails the long
                // test and leaves the id at -1. If a name appears twice, the later entry
                // overwrites the earlier one.
                for (int i = 0; i < ogetWFCommentLogDetailsRequest.objectProperties.Count; i++)
                {
                    if (ogetWFCommentLogDetailsRequest.objectProperties[i].PROPERTY is string)
                    {
                        if ((ogetWFCommentLogDetailsRequest.objectProperties[i].PROPERTY).ToString().ToUpper().Equals("ROUTING_ID") &&
                 ogetWFCommentLogDetailsRequest.objectProperties[i].PROPERTY_VALUE is long)
                        {
                            iDocument_ID = Convert.ToInt64(ogetWFCommentLogDetailsRequest.objectProperties[i].PROPERTY_VALUE);
                        }

                        if ((ogetWFCommentLogDetailsRequest.objectProperties[i].PROPERTY).ToString().ToUpper().Equals("WF_OPERATION_ID") &&
                         ogetWFCommentLogDetailsRequest.objectProperties[i].PROPERTY_VALUE is long)
                        {
                            iModule_ID = Convert.ToInt64(ogetWFCommentLogDetailsRequest.objectProperties[i].PROPERTY_VALUE);
                        }

                        if ((ogetWFCommentLogDetailsRequest.objectProperties[i].PROPERTY).ToString().ToUpper().Equals("SENT_DATE") &&
                 ogetWFCommentLogDetailsRequest.objectProperties[i].PROPERTY_VALUE is DateTime)
                        {
                            dtSendDate = Convert.ToDateTime(ogetWFCommentLogDetailsRequest.objectProperties[i].PROPERTY_VALUE);
                            // The date is rendered with the invariant culture as four-digit year,
                            // month and day separated by slashes, then 24-hour time with colons,
                            // so the text does not depend on the server's regional settings.
                            sDateSend = dtSendDate.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                        }

                        if ((ogetWFCommentLogDetailsRequest.objectProperties[i].PROPERTY).ToString().ToUpper().Equals("CYCLE")  && ogetWFCommentLogDetailsRequest.objectProperties[i].PROPERTY_VALUE is long)
                        {
                            _wfMaxCycle = Convert.ToInt64(ogetWFCommentLogDetailsRequest.objectProperties[i].PROPERTY_VALUE);
                        }
                    }
                }

                ioBizUtility = new CUtility(ref moBaton);
                // MakeFilterCondition output is wrapped as " AND ( ... )" so it can be appended
                // directly to a WHERE clause. An empty result leaves sFilterClause empty.
                if (ogetWFCommentLogDetailsRequest.filterCriteria != null && ogetWFCommentLogDetailsRequest.filterCriteria.Count > 0)
                {
                    sFilterClause = ioBizUtility.MakeFilterCondition(ogetWFCommentLogDetailsRequest.filterCriteria);
                    if (sFilterClause.Length > 0)
                    {
                        sFilterClause = " AND " + "( " + sFilterClause + " )";
                    }
                }

                Dictionary<string, string> WF_COMMENTS_DATA =  new Dictionary<string, string>();
                List<string> lioSQL = new List<string>();
                globalParams = new List<string>();

                lioParams = new List<string>();
                ioDataSet = new DataSet();

                lioParams = new List<string>();
                lioParams.Add(moBaton.iUserId.ToString());
                // The sender lookup uses the current user id and reads only the first row. If no
                // row comes back, the origin stays -1 and the origin code stays empty. If ORIGIN
                // does not parse, TryParse sets the origin to 0.
                ioDataSet = ioSQLConnection.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CMN, (int)CEnumerator.CMN.WF_SENDER, lioParams));
                if (ioDataSet != null && ioDataSet.Tables.Count > 0 && ioDataSet.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(ioDataSet.Tables[0].Rows[0]["ORIGIN"].ToString(), out iWf_Origin);
                    wf_Origin_Code = ioDataSet.Tables[0].Rows[0]["ORIGIN_CODE"].ToString();
                }

                // Each operation id uses its own template pair, and the parameters must follow
                // that template's placeholder order. Id 6 takes routing id and filter. Ids 5 and 4
                // take routing id, date and filter. Id 11 takes routing id, operation id, filter
                // and date. Every other id adds an origin clause after those four.
                if (iModule_ID == 6)
                {
                    globalParams.Add(iDocument_ID.ToString());
                    if (sFilterClause.Length > 0)
                    {
                        globalParams.Add(sFilterClause);
                    }
                    else
                    {
                        globalParams.Add(string.Empty);
                    }
                    // The cycle value only chooses between the two templates; the cycle number
                    // itself is not added to globalParams.
                    if (_wfMaxCycle == -1)
                    {
                        lioSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, (int)CEnumerator.WORKFLOW.WF_COMMENTS_DATA_M1, globalParams));
                    }
                    else if (_wfMaxCycle > 0)
                    {
                        lioSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, (int)CEnumerator.WORKFLOW.WF_COMMENTS_DATA_BY_ID_M1, globalParams));
                    }
                }
                else if (iModule_ID == 5)
                {
                    globalParams.Add(iDocument_ID.ToString());
                    globalParams.Add(sDateSend.ToString());
                    if (sFilterClause.Length > 0)
                    {
                        globalParams.Add(sFilterClause);
                    }
                    else
                    {
                        globalParams.Add(string.Empty);
                    }
                    if (_wfMaxCycle == -1)
                    {
                        lioSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, (int)CEnumerator.WORKFLOW.WF_COMMENTS_DATA_M2, globalParams));
                    }
                    else if (_wfMaxCycle > 0)
                    {
                        lioSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, (int)CEnumerator.WORKFLOW.WF_COMMENTS_DATA_BY_ID_M2, globalParams));
                    }
                }
                else if (iModule_ID == 4)
                {
                    globalParams.Add(iDocument_ID.ToString());
                    globalParams.Add(sDateSend.ToString());
                    if (sFilterClause.Length > 0)
                    {
                        globalParams.Add(sFilterClause);
                    }
                    else
                    {
                        globalParams.Add(string.Empty);
                    }
                    if (_wfMaxCycle == -1)
                    {
                        lioSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, (int)CEnumerator.WORKFLOW.WF_COMMENTS_DATA_M3, globalParams));
                    }
                    else if (_wfMaxCycle > 0)
                    {
                        lioSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, (int)CEnumerator.WORKFLOW.WF_COMMENTS_DATA_BY_ID_M3, globalParams));
                    }
                }
                else if (iModule_ID == 11)
                {
                    globalParams.Add(iDocument_ID.ToString());
                    globalParams.Add(iModule_ID.ToString());
                    if (sFilterClause.Length > 0)
                    {
                        globalParams.Add(sFilterClause);
                    }
                    else
                    {
                        globalParams.Add(string.Empty);
                    }
                    globalParams.Add(sDateSend.ToString());
                    if (_wfMaxCycle == -1)
                    {
                        lioSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, (int)CEnumerator.WORKFLOW.WF_COMMENTS_DATA_M4, globalParams));
                    }
                    else if (_wfMaxCycle > 0)
                    {
                        lioSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, (int)CEnumerator.WORKFLOW.WF_COMMENTS_DATA_BY_ID_M4, globalParams));
                    }
                }
                else
                {
                    globalParams.Add(iDocument_ID.ToString());
                    globalParams.Add(iModule_ID.ToString());
                    if (sFilterClause.Length > 0)
                    {
                        globalParams.Add(sFilterClause);
                    }
                    else
                    {
                        globalParams.Add(string.Empty);
                    }
                    globalParams.Add(sDateSend.ToString());
                    // Unless the user's origin is ERP, the query is restricted to rows whose
                    // WF_ORIGIN equals the user's origin code, with the code enclosed in the
                    // marker text used here. For ERP, the slot gets an empty string so the
                    // parameter count stays the same.
                    if (iWf_Origin != (int)CEnumerator.WF_ORIGIN.ERP)
                    {
                        globalParams.Add("AND WF_ORIGIN = " + "N*_NCS_SINGLE_QUOTES_*" + wf_Origin_Code + "*_NCS_SINGLE_QUOTES_*");
                    }
                    else
                    {
                        globalParams.Add(string.Empty);
                    }
                    if (_wfMaxCycle == -1)
                    {
                        lioSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, (int)CEnumerator.WORKFLOW.WF_COMMENTS_DATA, globalParams));
                    }
                    else if (_wfMaxCycle > 0)
                    {
                        lioSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, (int)CEnumerator.WORKFLOW.WF_COMMENTS_DATA_BY_ID, globalParams));
                    }
                }
                oDataResponse = new DataResponse();
                ioSQLConnection = new CDBManager(ref moBaton);

                // All queries gathered in lioSQL run in one GetData call, and only the first
                // returned table is used below.
                ioDataSet = ioSQLConnection.GetData(lioSQL);

                // Enrichment runs only when the first table has rows. Both comment columns are
                // added if missing, so callers always find them; only row 0 is ever filled.
                if (ioDataSet != null && ioDataSet.Tables.Count > 0 && ioDataSet.Tables[0].Rows.Count > 0)
                {
                    if (!ioDataSet.Tables[0].Columns.Contains("ROUTING_COMMENTS"))
                    {

                        ioDataSet.Tables[0].Columns.Add("ROUTING_COMMENTS");
                    }

                    if (!ioDataSet.Tables[0].Columns.Contains("RECEIVERS_COMMENTS"))
                    {
                        ioDataSet.Tables[0].Columns.Add("RECEIVERS_COMMENTS");
                    }

                    // The file id comes from row 0 only. A DBNull value converts to an empty
                    // string, TryParse then yields 0, and the vault copy is skipped, leaving
                    // ROUTING_COMMENTS as returned by the query.
                    if (ioDataSet.Tables[0].Columns.Contains("MESSAGE_FILE_ID"))
                    {

                        iMessageFileId = -1;
                        int.TryParse(ioDataSet.Tables[0].Rows[0]["MESSAGE_FILE_ID"].ToString(), out iMessageFileId);
                        sMessage = string.Empty;
                        if (iMessageFileId > 0)
                        {
                            CDocument _OCommon = new CDocument(ref moBaton);
                            
                            // CopyFromVault fills sFilePath by reference. The text is read from
                            // the temp folder under that path's file name. If the file is not
                            // there, ReadAllText throws and the whole call ends in the general
                            // error branch.
                            _OCommon.CopyFromVault(iMessageFileId, moBaton.iServerId, ref sFilePath, null, CEnumerator.Document.FileOperation.Copy);
                            if (!string.IsNullOrEmpty(sFilePath))
                            {
                                CFileManager fileManager = new CFileManager(ref moBaton);
                                string sTempFilePath = fileManager.GetTempFilePath();
                                sTempFilePath = Path.Combine(sTempFilePath, Path.GetFileName(sFilePath));
                                sMessage = File.ReadAllText(sTempFilePath);
                                ioDataSet.Tables[0].Rows[0]["ROUTING_COMMENTS"] = sMessage;
                            }
                        }
                    }

                    // This block repeats the same steps for the receivers' message file and writes
                    // the text into RECEIVERS_COMMENTS. It reuses sFilePath from the previous
                    // block.
                    if (ioDataSet.Tables[0].Columns.Contains("RECEIVERS_COMMENTS_MESSAGE_FILE_ID"))
                    {

                        iMessageFileId = -1;
                        int.TryParse(ioDataSet.Tables[0].Rows[0]["RECEIVERS_COMMENTS_MESSAGE_FILE_ID"].ToString(), out iMessageFileId);
                        sMessage = string.Empty;
                        if (iMessageFileId > 0)
                        {
                            CDocument _OCommon = new CDocument(ref moBaton);
                            _OCommon.CopyFromVault(iMessageFileId, moBaton.iServerId, ref sFilePath, null, CEnumerator.Document.FileOperation.Copy);
                            if (!string.IsNullOrEmpty(sFilePath))
                            {
                                CFileManager fileManager = new CFileManager(ref moBaton);
                                string sTempFilePath = fileManager.GetTempFilePath();
                                sTempFilePath = Path.Combine(sTempFilePath, Path.GetFileName(sFilePath));
                                sMessage = File.ReadAllText(sTempFilePath);
                                ioDataSet.Tables[0].Rows[0]["RECEIVERS_COMMENTS"] = sMessage;
                            }
                        }
                    }

                }

                // The rename and conversion also run when the table is empty, so the caller still
                // gets a WF_COMMENT_LOG_DETAILS table. AcceptChanges marks the filled comment
                // values as unchanged before conversion.
                if (ioDataSet != null && ioDataSet.Tables.Count > 0)
                {
                    ioDataSet.Tables[0].AcceptChanges();

                    ioDataSet.Tables[0].TableName = "WF_COMMENT_LOG_DETAILS";
                    oDataResponse = objUtility.ConvertDataSetToDataResponse(ioDataSet);
                }

                // Success is set only after the conversion, so any earlier exception leaves error
                // status instead.
                moBaton.Messages.ProcessStatus = Convert.ToInt32(CEnumerator.ProcessStatus.Success);

            }
            catch (Exception ex)
            {
                // The exception text is substituted into the GENERAL_ERROR message. The response
                // returned is then either null or the empty one created before the query ran,
                // depending on where the failure happened.
                lioMessageSubstituteText = new List<string>();
                lioMessageSubstituteText.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW, (int)CEnumerator.WORKFLOW.GENERAL_ERROR, lioMessageSubstituteText));
                moBaton.Messages.ProcessStatus = Convert.ToInt32(CEnumerator.ProcessStatus.Error);
            }
            finally
            {
                // The exit diagnostic is logged on every path, including the early return for a
                // null request.
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oCDiagnostics = null;
                ioSQLConnection = null;
                lioMessageSubstituteText = null;
                lioListSql = null;
                objUtility = null;
                globalParams = null;
                ioBizUtility = null;
            }
            return oDataResponse;
        }
    }
}
