/*
 * Records, reads and sends data about exchange object links and exchange requests, as one part of
 * a partial class whose methods share the moBaton context set in the constructor. Each public
 * operation apart from the constructor starts diagnostics, does its work inside a try, turns any
 * exception into a message on moBaton.Messages, and stops diagnostics in finally, so callers learn
 * of failures from return codes and the message collection rather than from exceptions. Writes
 * gather SQL strings into one list and run them in a single ExecuteSQL call. Reads map a label to
 * a templated query and pass that dictionary to GetData. UpdateXChange reads the system id from
 * configuration and posts a token-bearing request to a web API.
 */
#region USING DIRECTIVES
using System;
using System.Collections.Generic;
using System.Net.Mail;
using System.Linq;
using System.Xml.Serialization;
using System.Data;

using Wrench_Utilities;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;
using Wrench_DataContract.WrenchXchange;
using Newtonsoft.Json;

#endregion

namespace PelvaNix
{
    public partial class CWrenchXchange
    {
        #region Global Variables
        #endregion

        #region Public Functions
        /// <summary>
        /// Applies a batch of link changes. Each item with OPERATION_ID 2 yields one statement from
        /// template 2001 keyed by its XCHANGE_OBJECT_LINK_ID, and each item with OPERATION_ID 0
        /// yields an insert into WRENCH_XCHANGE_OBJECT_LINK under a freshly drawn id; items with
        /// any other OPERATION_ID are ignored. For example, items with operations {2, 0, 0, 5}
        /// produce three statements. Returns OperationSuccessful only after the batch runs, or when
        /// nothing was queued; otherwise it returns CheckErrorMessagesCollection.
        /// </summary>
        public CEnumerator.ReturnCode UpdateXChangeReceiptDetails(List<XchangeObjectLink> oXchangeObjectLink)
        {
            // Starts as the failure code, so every early return and the catch path report failure
            // without assigning it again.
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.CheckErrorMessagesCollection;
            CDiagnostics Diagnostics = new CDiagnostics(ref moBaton);
            CDBManager DBManager = null;
            List<string> lsMessage = null;
            List<string> lsQueries = null;
            CTools Tools = null;
            DataSet odsDataSet = null;
            List<XchangeObjectLink> tempXchangeObjectLinkCreateData = null;
            List<XchangeObjectLink> tempXchangeObjectLinkData = null;
            List<string> lsKeyValues = null;
            int iId = -1;

            try
            {
                Diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                DBManager = new CDBManager(ref moBaton);
                Tools = new CTools(ref moBaton);

                // A null list adds an informational message and fails at once, before validation
                // or any id is drawn.
                if (oXchangeObjectLink == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_XCHANGE, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Information, null, CEnumerator.ReturnCode.CheckErrorMessagesCollection);
                    return iRetVal;
                }

                // When the validator reports failure, the method returns before any id is drawn or
                // any SQL is built, so nothing is written.
                if (ValidateManageXchangeObjectLink(oXchangeObjectLink) == CEnumerator.ReturnCode.CheckErrorMessagesCollection) return iRetVal;

                lsQueries = new List<string>();

                // An empty list that passes validation skips both loops, queues no SQL and ends as
                // success.
                if (oXchangeObjectLink != null && oXchangeObjectLink.Count > 0)
                {
                    tempXchangeObjectLinkData = new List<XchangeObjectLink>();
                    // Because the OPERATION_ID 2 items are filtered and queued first, their
                    // statements come before every insert in the batch, whatever their position in
                    // the input list.
                    tempXchangeObjectLinkData = oXchangeObjectLink.Where(x => x.OPERATION_ID == 2).ToList();

                    for (int j = 0; j < tempXchangeObjectLinkData.Count; j++)
                    {
                        // A fresh key list for each item, holding only that item's link id as the
                        // single value for template 2001.
                        lsKeyValues = new List<string>();
                        lsKeyValues.Add(tempXchangeObjectLinkData[j].XCHANGE_OBJECT_LINK_ID.ToString());
                        lsQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.WRENCH_XCHANGE, 2001, lsKeyValues));
                    }

                    tempXchangeObjectLinkCreateData = new List<XchangeObjectLink>();
                    tempXchangeObjectLinkCreateData = oXchangeObjectLink.Where(x => x.OPERATION_ID == 0).ToList();

                    for (int k = 0; k < tempXchangeObjectLinkCreateData.Count; k++)
                    {
                        // A new DataSet for each insert, because MakeParm builds parameters up on
                        // the set it is given; reusing one set would carry the previous row's
                        // parameters into the next insert.
                        odsDataSet = new DataSet();
                        // Each created link gets its id here, one call per item, before any
                        // statement in the batch has been executed.
                        iId = GetNextId(CEnumerator.WrenchXchange.Identifiers.WRENCH_XCHANGE_OBJECT_LINK, 1);
                        CSQLManager.MakeParm(ref odsDataSet, "XCHANGE_OBJECT_LINK_ID", CEnumerator.DBManager.DataTypes.dtInt, iId.ToString(), CEnumerator.DBManager.DBOperators.dboAdd);
                        CSQLManager.MakeParm(ref odsDataSet, "DESTINATION_OBJECT_ID", CEnumerator.DBManager.DataTypes.dtInt, tempXchangeObjectLinkCreateData[k].DESTINATION_OBJECT_ID.ToString(), CEnumerator.DBManager.DBOperators.dboAdd);
                        CSQLManager.MakeParm(ref odsDataSet, "SOURCE_OBJECT_ID", CEnumerator.DBManager.DataTypes.dtInt, tempXchangeObjectLinkCreateData[k].SOURCE_OBJECT_ID.ToString(), CEnumerator.DBManager.DBOperators.dboAdd);
                        CSQLManager.MakeParm(ref odsDataSet, "DESTINATION_OBJECT_REV_NO", CEnumerator.DBManager.DataTypes.dtInt, tempXchangeObjectLinkCreateData[k].DESTINATION_OBJECT_REV_NO.ToString(), CEnumerator.DBManager.DBOperators.dboAdd);
                        CSQLManager.MakeParm(ref odsDataSet, "SOURCE_OBJECT_REV_NO", CEnumerator.DBManager.DataTypes.dtInt, tempXchangeObjectLinkCreateData[k].SOURCE_OBJECT_REV_NO.ToString(), CEnumerator.DBManager.DBOperators.dboAdd);
                        CSQLManager.MakeParm(ref odsDataSet, "DESTINATION_OBJECT_TYPE", CEnumerator.DBManager.DataTypes.dtInt, tempXchangeObjectLinkCreateData[k].DESTINATION_OBJECT_TYPE.ToString(), CEnumerator.DBManager.DBOperators.dboAdd);
                        CSQLManager.MakeParm(ref odsDataSet, "SOURCE_OBJECT_TYPE", CEnumerator.DBManager.DataTypes.dtInt, tempXchangeObjectLinkCreateData[k].SOURCE_OBJECT_TYPE.ToString(), CEnumerator.DBManager.DBOperators.dboAdd);
                        CSQLManager.MakeParm(ref odsDataSet, "DESTINATION_OBJECT_VER_NO", CEnumerator.DBManager.DataTypes.dtInt, tempXchangeObjectLinkCreateData[k].DESTINATION_OBJECT_VER_NO.ToString(), CEnumerator.DBManager.DBOperators.dboAdd);
                        CSQLManager.MakeParm(ref odsDataSet, "SOURCE_OBJECT_VER_NO", CEnumerator.DBManager.DataTypes.dtInt, tempXchangeObjectLinkCreateData[k].SOURCE_OBJECT_VER_NO.ToString(), CEnumerator.DBManager.DBOperators.dboAdd);
                        // The audit columns come from the calling context's user id and
                        // CTools.GetDate, not from the input item, so callers cannot set them.
                        CSQLManager.MakeParm(ref odsDataSet, "CREATED_BY", CEnumerator.DBManager.DataTypes.dtInt, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.dboAdd);
                        CSQLManager.MakeParm(ref odsDataSet, "CREATED_ON", CEnumerator.DBManager.DataTypes.dtDateTime, Tools.GetDate(), CEnumerator.DBManager.DBOperators.dboAdd);
                        CSQLManager.MakeParm(ref odsDataSet, "XCHANGE_CODE", CEnumerator.DBManager.DataTypes.dtString, tempXchangeObjectLinkCreateData[k].XCHANGE_CODE.ToString(), CEnumerator.DBManager.DBOperators.dboAdd);
                        CSQLManager.MakeParm(ref odsDataSet, "DESTINATION_OBJECT_INT_REV_NO", CEnumerator.DBManager.DataTypes.dtInt, tempXchangeObjectLinkCreateData[k].DESTINATION_OBJECT_INT_REV_NO.ToString(), CEnumerator.DBManager.DBOperators.dboAdd);
                        CSQLManager.MakeParm(ref odsDataSet, "SOURCE_OBJECT_REV_NO_VALUE", CEnumerator.DBManager.DataTypes.dtString, tempXchangeObjectLinkCreateData[k].SOURCE_OBJECT_REV_NO_VALUE.ToString(), CEnumerator.DBManager.DBOperators.dboAdd);
                        CSQLManager.MakeParm(ref odsDataSet, "SOURCE_OBJECT_INT_REV_NO", CEnumerator.DBManager.DataTypes.dtInt, tempXchangeObjectLinkCreateData[k].SOURCE_OBJECT_INT_REV_NO.ToString(), CEnumerator.DBManager.DBOperators.dboAdd);
                        // GetSQL with a table name and the parameter set produces the insert text,
                        // which is queued instead of run right away.
                        lsQueries.Add(CSQLManager.GetSQL("WRENCH_XCHANGE_OBJECT_LINK", odsDataSet));
                    }
                }

                // All queued statements go to ExecuteSQL in one call, and only when at least one
                // was queued. A failure code from it returns failure, and iRetVal is never set to
                // success.
                if (lsQueries.Count > 0 && DBManager.ExecuteSQL(lsQueries) == CEnumerator.ReturnCode.CheckErrorMessagesCollection) return iRetVal;
                iRetVal = CEnumerator.ReturnCode.OperationSuccessful;
            }
            catch (Exception ex)
            {
                // Any exception, from drawing ids, building SQL or execution, becomes a
                // WRENCH_XCHANGE_BIZ_LOGIC message 1 that carries ex.Message; iRetVal keeps the
                // failure code.
                lsMessage = new List<string>();
                lsMessage.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_XCHANGE_BIZ_LOGIC, 1, lsMessage), "", -1, -1, "", 1, null, CEnumerator.MessageType.Information, null, CEnumerator.ReturnCode.CheckErrorMessagesCollection);
            }
            finally
            {
                Diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                Diagnostics = null; DBManager = null; lsQueries = null; Tools = null; lsMessage = null; odsDataSet = null;
            }

            return iRetVal;
        }

        /// <summary>
        /// Reads link rows chosen by the request's filter criteria with WRENCH_XCHANGE template 5,
        /// labelled WRENCH_XCHANGE_OBJECT_LINK. A null request, missing or empty criteria, or
        /// criteria that give an empty filter string all throw NucleusException. The catch turns
        /// that into a message, and the caller gets back the DataResponse created at the start.
        /// </summary>
        public DataResponse GetXChangeReceiptDetails(DataRequest dataRequest)
        {
            DataResponse dataResponse = new DataResponse();
            CWebAPIManager APIManager = new CWebAPIManager(ref moBaton);
            CDiagnostics Diagnostics = new CDiagnostics(ref moBaton);
            CDBManager DBManager = new CDBManager(ref moBaton);
            List<string> lsMessage = null;
            List<string> lsParams = new List<string>();
            CTools Tools = new CTools(ref moBaton);

            string SQL = string.Empty;
            Dictionary<string, string> dctSQLs = null;
            List<string> sqlParams = null;
            CUtility obCUtility = null;
            string sFilterConditions = string.Empty;
            try
            {
                Diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                DBManager = new CDBManager(ref moBaton);

                if (dataRequest == null)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_XCHANGE, 2));
                }

                obCUtility = new CUtility(ref moBaton);
                if (dataRequest.filterCriteria != null && dataRequest.filterCriteria.Count > 0)
                {
                    // MakeFilterCondition turns the criteria list into the condition text that
                    // becomes the template's single parameter.
                    sFilterConditions = obCUtility.MakeFilterCondition(dataRequest.filterCriteria);
                }
                // Without a condition the query is never issued. An empty filter string is treated
                // the same as a null request.
                if (string.IsNullOrEmpty(sFilterConditions))
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_XCHANGE, 2));
                }

                dctSQLs = new Dictionary<string, string>();
                sqlParams = new List<string>();
                sqlParams.Add(sFilterConditions);
                // The filter string is the only value passed to template 5, and the dictionary key
                // labels that query for GetData.
                dctSQLs.Add("WRENCH_XCHANGE_OBJECT_LINK", CSQLManager.GetSQL(CEnumerator.Modules.WRENCH_XCHANGE, 5, sqlParams));

                dataResponse = new DataResponse();

                // The response object is replaced as a whole by GetData's result, and
                // ProcessStatus is set to Success only when GetData returns without throwing.
                dataResponse = new CDBManager(ref moBaton).GetData(dctSQLs, false);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ProcessResponse.Success;
            }
            catch (Exception ex)
            {
                lsMessage = new List<string>();
                lsMessage.Add(ex.Message);
                // Read failures use WRENCH_XCHANGE message 1, while the two update methods use
                // WRENCH_XCHANGE_BIZ_LOGIC message 1.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_XCHANGE, 1, lsMessage), "", -1, -1, "", 1, null, CEnumerator.MessageType.Information, null, CEnumerator.ReturnCode.CheckErrorMessagesCollection);
            }
            finally
            {
                Diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
            }
            return dataResponse;
        }

        /// <summary>
        /// Looks up enrollment details for the SYSTEM_ID named in the request's properties and puts
        /// only the first enrollment row into the caller's dataResponse under the key
        /// XchangeSystemDetails. It returns OperationSuccessful even when no SYSTEM_ID is supplied
        /// or no enrollments come back. In those cases dataResponse.DataList is left as the caller
        /// passed it.
        /// </summary>
        public CEnumerator.ReturnCode GetWrenchXchangeSystemDetails(DataRequest dataRequest, ref DataResponse dataResponse)
        {
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.CheckErrorMessagesCollection;
            CDiagnostics Diagnostics = new CDiagnostics(ref moBaton);
            CDBManager DBManager = new CDBManager(ref moBaton);
            CWebAPIManager APIManager = new CWebAPIManager(ref moBaton);
            DataResponse oEnrollmentResponse;
            List<string> lsMessage = null;
            List<List<BaseDataType>> bDataNode = null;
            List<List<BaseDataType>> bDataList = null;
            string value = string.Empty;
            string sSystemId = string.Empty;
            string sSecretKey = string.Empty;

            try
            {
                Diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                if (dataRequest == null)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_XCHANGE, 2));
                }

                // Scans every property. Names are matched case-insensitively through ToUpper, only
                // string values count, and a later match overwrites an earlier one. For example,
                // properties ("system_id","A") then ("SYSTEM_ID","B") leave value as "B".
                for (int iIndex = 0; iIndex < dataRequest.objectProperties.Count; iIndex++)
                {
                    if (dataRequest.objectProperties[iIndex].PROPERTY is string && (dataRequest.objectProperties[iIndex].PROPERTY as string).ToUpper() == "SYSTEM_ID" && dataRequest.objectProperties[iIndex].PROPERTY_VALUE is string)
                    {
                        value = (string)dataRequest.objectProperties[iIndex].PROPERTY_VALUE;
                    }
                }


                // value can only hold a non-null string here, because a null PROPERTY_VALUE fails
                // the is-string test. This check therefore skips the lookup when SYSTEM_ID is
                // absent or empty.
                if (value != null && value.Length > 0)
                {
                    oEnrollmentResponse = GetWrenchXchangeEnrollmentDetails(value);
                    // The enrollment result is used only when it holds a non-empty DataList that
                    // includes the XchangeEnrollments key; otherwise dataResponse is left
                    // unchanged.
                    if (oEnrollmentResponse.DataList != null && oEnrollmentResponse.DataList.Count > 0 && oEnrollmentResponse.DataList.ContainsKey("XchangeEnrollments"))
                    {
                        bDataNode = oEnrollmentResponse.DataList["XchangeEnrollments"];
                        bDataList = new List<List<BaseDataType>>();
                        // Only the first row is kept, so rows [r0, r1] give [r0]. An empty row
                        // list under the key makes the index throw, and the catch returns failure.
                        bDataList.Add(bDataNode[0]);
                        // A new dictionary replaces any DataList the caller had already set on
                        // dataResponse.
                        dataResponse.DataList = new Dictionary<string, List<List<BaseDataType>>>();
                        dataResponse.DataList.Add("XchangeSystemDetails", bDataList);
                    }
                }
                iRetVal = CEnumerator.ReturnCode.OperationSuccessful;
            }
            catch (Exception ex)
            {
                lsMessage = new List<string>();
                lsMessage.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_XCHANGE, 1, lsMessage), "", -1, -1, "", 1, null, CEnumerator.MessageType.Information, null, CEnumerator.ReturnCode.CheckErrorMessagesCollection);
            }
            finally
            {
                Diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
            }
            return iRetVal;
        }
        /// <summary>
        /// Sends an update for one exchange record to the Xchange/UpdateXchangeRequest web API
        /// endpoint. Only status, partitionKey and rowKey are copied from the input into a new
        /// XchangeInfo, so no other field of oXchangeInfo is sent. The request token is built from
        /// the SYSTEM_ID read from SYS_CONFIG, and success depends on the first process detail the
        /// API returns.
        /// </summary>
        public CEnumerator.ReturnCode UpdateXChange(XchangeInfo oXchangeInfo)
        {
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.CheckErrorMessagesCollection;
            CDiagnostics Diagnostics = new CDiagnostics(ref moBaton);
            CDBManager DBManager = null;
            CTools Tools = null;
            List<string> lsMessage = null;
            string value = string.Empty;
            CWebAPIManager APIManager = new CWebAPIManager(ref moBaton);
            ProcessResponse processResponse = new ProcessResponse();
            List<XchangeInfo> xChangeInfoList = new List<XchangeInfo>();
            XchangeInfo tempXchangeInfo = new XchangeInfo();
            try
            {
                Diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                DBManager = new CDBManager(ref moBaton);
                Tools = new CTools(ref moBaton);

                if (oXchangeInfo == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_XCHANGE, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Information, null, CEnumerator.ReturnCode.CheckErrorMessagesCollection);
                    return iRetVal;
                }

                // Reads SYSTEM_ID from SYS_CONFIG into value for the token. A failure here throws
                // a WRENCH_CONFIG message, which the catch wraps in WRENCH_XCHANGE_BIZ_LOGIC
                // message 1.
                if(DBManager.GetFieldValue("SYS_CONFIG", "SYSTEM_ID", ref value) == CEnumerator.ReturnCode.CheckErrorMessagesCollection)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_CONFIG, 41));
                }

                // A null status, or a null or empty key, is not copied and keeps the default of
                // the new XchangeInfo.
                if (oXchangeInfo.status != null)
                {
                    tempXchangeInfo.status = oXchangeInfo.status;
                }
                if (!string.IsNullOrEmpty(oXchangeInfo.partitionKey))
                {
                    tempXchangeInfo.partitionKey = oXchangeInfo.partitionKey;
                }
                if (!string.IsNullOrEmpty(oXchangeInfo.rowKey))
                {
                    tempXchangeInfo.rowKey = oXchangeInfo.rowKey;
                }
                
                xChangeInfoList.Add(tempXchangeInfo);
                // The token is built by GenerateToken from the system id, and the list holds
                // exactly the one trimmed item built above.
                XchangeInfoRequest request = new XchangeInfoRequest()
                {
                    token = GenerateToken(value, 2, -1),
                    xchangeInfo = xChangeInfoList
                };
                // The list was just given one item, so this check passes and the post runs on
                // every path that reaches it.
                if (request != null && request.xchangeInfo != null && request.xchangeInfo.Count > 0)
                {
                    processResponse = APIManager.Post<XchangeInfoRequest, ProcessResponse>("Xchange/UpdateXchangeRequest", request);
                }

                // Only ProcessDetails[0] is checked. A null response, empty ProcessDetails, or a
                // non-Success first entry all give the failure code, and no message is added here.
                if (processResponse != null && processResponse.ProcessDetails != null && processResponse.ProcessDetails.Count > 0 && processResponse.ProcessDetails[0].ProcessStatus == (int)CEnumerator.ProcessResponse.Success)
                {
                    iRetVal = CEnumerator.ReturnCode.OperationSuccessful;
                }
                else
                {
                    iRetVal = CEnumerator.ReturnCode.CheckErrorMessagesCollection;
                }
            }
            catch (Exception ex)
            {
                lsMessage = new List<string>();
                lsMessage.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_XCHANGE_BIZ_LOGIC, 1, lsMessage), "", -1, -1, "", 1, null, CEnumerator.MessageType.Information, null, CEnumerator.ReturnCode.CheckErrorMessagesCollection);
            }
            finally
            {
                Diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                Diagnostics = null; DBManager = null; lsMessage = null;
            }
            return iRetVal;
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Keeps the caller's baton in moBaton. Each method here passes moBaton by ref to the
        /// diagnostics, database, tools and web API helpers it creates, and adds its messages to
        /// moBaton.Messages.
        /// </summary>
        public CWrenchXchange(ref CBaton roBaton)
        {
            moBaton = roBaton;
        }
        #endregion

        /// <summary>
        /// Returns the rows of WRENCH_XCHANGE template 7 under the label WRENCH_XCHANGE_DETAILS.
        /// dataRequest is never read, so every call runs the same unfiltered query. On failure a
        /// message is added and DataList stays unset.
        /// </summary>
        public DataResponse GetXChangeOutbox(DataRequest dataRequest)
        {
            DataResponse dataResponse = new DataResponse();
            CDiagnostics Diagnostics = new CDiagnostics(ref moBaton);
            CDBManager DBManager = new CDBManager(ref moBaton);
            CWebAPIManager APIManager = new CWebAPIManager(ref moBaton);
            Dictionary<string, string> dctSQLs;
            List<string> lsMessage = null;
            string SQLPart1 = string.Empty;
            string SQLPart2 = string.Empty;
            string SQLPart3 = string.Empty;
            try
            {
                Diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                dctSQLs = new Dictionary<string, string>();
                dctSQLs.Add("WRENCH_XCHANGE_DETAILS", CSQLManager.GetSQL(CEnumerator.Modules.WRENCH_XCHANGE, 7));
                // Only the DataList is copied from GetData's result, and the rest of the returned
                // response is dropped.
                dataResponse.DataList = DBManager.GetData(dctSQLs, false).DataList;
            }
            catch (Exception ex)
            {
                lsMessage = new List<string>();
                lsMessage.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_XCHANGE, 1, lsMessage), "", -1, -1, "", 1, null, CEnumerator.MessageType.Information, null, CEnumerator.ReturnCode.CheckErrorMessagesCollection);
            }
            finally
            {
                Diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
            }
            return dataResponse;
        }

        /// <summary>
        /// Works the same way as GetXChangeOutbox, but runs template 10 under the label
        /// WRENCH_XCHANGE_HISTORY_DETAILS. The request argument is not read, and only the DataList
        /// of the query result is returned.
        /// </summary>
        public DataResponse GetXChangeHistory(DataRequest dataRequest)
        {
            DataResponse dataResponse = new DataResponse();
            CDiagnostics Diagnostics = new CDiagnostics(ref moBaton);
            CDBManager DBManager = new CDBManager(ref moBaton);
            CWebAPIManager APIManager = new CWebAPIManager(ref moBaton);
            Dictionary<string, string> dctSQLs;
            List<string> lsMessage = null;
            string SQLPart1 = string.Empty;
            string SQLPart2 = string.Empty;
            string SQLPart3 = string.Empty;
            try
            {
                Diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                dctSQLs = new Dictionary<string, string>();
                // GetSQL is called with no parameters, so the history query has no filter.
                dctSQLs.Add("WRENCH_XCHANGE_HISTORY_DETAILS", CSQLManager.GetSQL(CEnumerator.Modules.WRENCH_XCHANGE, 10));
                dataResponse.DataList = DBManager.GetData(dctSQLs, false).DataList;
            }
            catch (Exception ex)
            {
                lsMessage = new List<string>();
                lsMessage.Add(ex.Message);
                // On any exception the caller gets the empty DataResponse created at the start,
                // together with WRENCH_XCHANGE message 1 that carries the exception text.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_XCHANGE, 1, lsMessage), "", -1, -1, "", 1, null, CEnumerator.MessageType.Information, null, CEnumerator.ReturnCode.CheckErrorMessagesCollection);
            }
            finally
            {
                Diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
            }
            return dataResponse;
        }
    }
}
