/*
 * FetchXChangeInbox builds the local system's Xchange inbox from two posts to the remote
 * "Xchange/GetXchangeInbox" endpoint. Both requests identify this system by the SYSTEM_ID read
 * from SYS_CONFIG. The first post supplies the message list. When a LOGIN_NAME is given, the
 * second post's "XchangeMoreInfo" rows narrow that list to matching messages. Each kept row then
 * gets an organization name from a SQL lookup and a readable status. Messages not yet present in
 * WRENCH_XCHANGE_HISTORY are queued as history inserts and run in one batch before the rows are
 * returned as a list. Failures are not rethrown; they are added to moBaton.Messages and an empty
 * response is returned.
 */
#pragma warning disable
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;

using PelvaNix;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_MessageBank;
using Wrench_SQLBank;

namespace PelvaNix
{
    public partial class CWrenchXchange
    {
        /// <summary>
        /// Returns loDataResponse, whose DataList is set only when rows remain and the history
        /// insert batch (if any) succeeded; on any exception or batch failure the caller gets a
        /// response without data and must read moBaton.Messages.
        /// </summary>
        public Wrench_DataContract.Utilities.DataResponse FetchXChangeInbox(Wrench_DataContract.Utilities.DataRequest dataRequest)
        {
            Wrench_DataContract.Utilities.DataResponse loDataResponse = new Wrench_DataContract.Utilities.DataResponse();
            // Holds the result of each web API call in turn; the second call overwrites the first
            // after its rows are copied into loWrMsgDs.
            Wrench_DataContract.Utilities.DataResponse response = new Wrench_DataContract.Utilities.DataResponse();
            CWebAPIManager loWebApi = new CWebAPIManager(ref moBaton);
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager loDb = new CDBManager(ref moBaton);
            List<string> loException = null;
            // SystemId is filled through a ref argument by GetFieldValue and drives both the
            // outgoing requests and the REMARKS of history rows.
            string lsMessage = string.Empty, SystemId = string.Empty;

            CUtility loUtility = new CUtility(ref moBaton);
            DataSet loWrMsgDs = null, loLogin = null;
            CDBManager loAccMgr = null;
            List<string> loWbtQueries = new List<string>();
            CTools lTools = new CTools(ref moBaton);
            DataSet loWbtDs = null;

            Wrench_DataContract.Utilities.DataRequest loDataRequest = new Wrench_DataContract.Utilities.DataRequest();
            List<string> loParameters = null;
            DataSet loXchangeDSParentDS = null;
            // TryParse writes 0 on failure, so a non-numeric status matches neither label below
            // and StatusDesc stays empty.
            int nStatus = -1;
            String sDirectXchangeCodes = string.Empty;
            DataRow[] drArrXchange = null;
            List<long> llXchangeCodes = null;
            DataSet loXchangeCommentsDS = null;
            try
            {
                // Paired with the Stop call in finally, so the diagnosis window closes on every
                // exit path, including the early return.
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                loAccMgr = new CDBManager(ref moBaton);

                #region Filter Validation
                // The thrown exception is caught by this method's own catch, so a null request
                // ends as a message rather than a thrown error.
                if (dataRequest == null)
                {
                    throw new NucleusException(CMsgManager.
                         GetMessage(CEnumerator.Modules.XCHANGE,
                                    (int)CEnumerator.GenericMessages.NullOrEmptyFilter,
                                    null, 1));
                }

                if (dataRequest.objectProperties != null)
                {
                    for (int i = 0; i < dataRequest.objectProperties.Count; i++)
                    {

                        // The LOGIN_NAME value is kept as the middle segment of RowKey filters and
                        // also switches on XCHANGE_PROPERTIES 3 and the partition narrowing later.
                        if (dataRequest.objectProperties[i].PROPERTY is string && dataRequest.objectProperties[i].PROPERTY.ToUpper().Equals("LOGIN_NAME"))
                            sDirectXchangeCodes = dataRequest.objectProperties[i].PROPERTY_VALUE;
                        else if (dataRequest.objectProperties[i].PROPERTY.ToUpper() == "OBJECT_MORE_INFO_TYPE" && dataRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                        {
                            // A fresh list is created for each matching property, so when
                            // OBJECT_MORE_INFO_TYPE appears more than once, the last one wins.
                            llXchangeCodes = new List<long>();
                            llXchangeCodes.AddRange(dataRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<long>>());
                        }
                        else if (dataRequest.objectProperties[i].PROPERTY.ToUpper() == "OBJECT_MORE_INFO_TYPE" && dataRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<int>>() is List<int>)
                        {
                            // Reached only when the long conversion gave null; the int values are
                            // widened to long so both shapes feed the same RowKey filters.
                            llXchangeCodes = new List<long>();
                            llXchangeCodes.AddRange(((List<int>)dataRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<int>>()).Select(x => (long)x));
                        }
                    }
                }

                #endregion

                #region Wrench Task Sourcing
                // A return code of -1 aborts the whole fetch; a successful read with an empty
                // SystemId instead skips building both requests.
                if ((int)loAccMgr.GetFieldValue<string>("SYS_CONFIG", "SYSTEM_ID", ref SystemId, null) == -1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_XCHANGE, (int)CEnumerator.XchangeMessage.NULL_WRENCH_SYSTEM_ID,
                        null, 1));
                }
                if (!string.IsNullOrEmpty(SystemId))
                {
                    // The caller's filter criteria are passed through unchanged for the first
                    // request only.
                    loDataRequest.filterCriteria = dataRequest.filterCriteria;
                    loDataRequest.objectProperties = new List<Wrench_DataContract.Utilities.ObjectProperty>();
                    loDataRequest.objectProperties.Add(new Wrench_DataContract.Utilities.ObjectProperty()
                    {
                        PROPERTY = "TargetSystemId",
                        PROPERTY_VALUE = (object)SystemId
                    });
                    // Property value 1 selects what the first call returns; the caller's own
                    // properties are appended after these two fixed ones.
                    loDataRequest.objectProperties.Add(new Wrench_DataContract.Utilities.ObjectProperty()
                    {
                        PROPERTY = "XCHANGE_PROPERTIES",
                        PROPERTY_VALUE = (object)new List<int>() { 1 }
                    });
                    if (dataRequest.objectProperties != null && dataRequest.objectProperties.Count > 0)
                    {
                        loDataRequest.objectProperties.AddRange(dataRequest.objectProperties);
                    }
                    // The token is generated for SystemId as a PERSON token with -1 as the last
                    // argument; the second request builds its own token the same way.
                    loDataRequest.Token = GenerateToken(SystemId.ToString(), (int)CEnumerator.TokenType.PERSON, -1);
                    loDataRequest.sortByProperties = new System.Collections.Generic.List<string>();
                }
                // Posted even when SystemId was empty, in which case loDataRequest is still the
                // bare request created at the top.
                response = loWebApi.Post<Wrench_DataContract.Utilities.DataRequest, Wrench_DataContract.Utilities.DataResponse>("Xchange/GetXchangeInbox", loDataRequest);
                // A blank token or empty DataList leaves loWrMsgDs null, which makes every later
                // enrichment and insert step a no-op.
                if (response != null && !string.IsNullOrWhiteSpace(response.Token) && response.DataList != null && response.DataList.Count > 0)
                {
                    loWrMsgDs = CUtility.ConvertDataListToDataSet(response.DataList);
                }
                #endregion

                #region Direct Xchange Sourcing
                if (!string.IsNullOrEmpty(SystemId))
                {
                    // The request is rebuilt from scratch so nothing from the first call, such as
                    // XCHANGE_PROPERTIES 1, leaks into the second.
                    response = new Wrench_DataContract.Utilities.DataResponse();
                    loDataRequest = new Wrench_DataContract.Utilities.DataRequest();
                    loDataRequest.filterCriteria = dataRequest.filterCriteria;
                    loDataRequest.objectProperties = new System.Collections.Generic.List<Wrench_DataContract.Utilities.ObjectProperty>();
                    loDataRequest.objectProperties.Add(new Wrench_DataContract.Utilities.ObjectProperty()
                    {
                        PROPERTY = "TargetSystemId",
                        PROPERTY_VALUE = (object)SystemId
                    });

                    // Property value 3 is requested only when a LOGIN_NAME was supplied; otherwise
                    // the second call carries just the target system and caller properties.
                    if (!string.IsNullOrEmpty(sDirectXchangeCodes))
                    {
                        loDataRequest.objectProperties.Add(new Wrench_DataContract.Utilities.ObjectProperty()
                        {
                            PROPERTY = "XCHANGE_PROPERTIES",
                            PROPERTY_VALUE = (object)new System.Collections.Generic.List<int>() { 3 }
                        });
                    }

                    if (dataRequest.objectProperties != null && dataRequest.objectProperties.Count > 0)
                    {
                        loDataRequest.objectProperties.AddRange(dataRequest.objectProperties);
                    }
                    loDataRequest.Token = GenerateToken(SystemId.ToString(), (int)CEnumerator.TokenType.PERSON, -1);

                    loDataRequest.sortByProperties = new System.Collections.Generic.List<string>();
                    // This replaces the caller's filter criteria assigned a few lines above, so
                    // the second call is filtered only by the RowKey criteria built next, or not
                    // at all when no codes were given.
                    loDataRequest.filterCriteria = new System.Collections.Generic.List<Wrench_DataContract.Utilities.FilterCriteria>();
                    if (llXchangeCodes != null && llXchangeCodes.Count() > 0)
                    {
                        for (int i = 0; i < llXchangeCodes.Count(); i++)
                        {
                            // Each code becomes one RowKey equality joined by " or " after the
                            // first; e.g. codes 5 and 7 with login "abc" and system "S1" give
                            // RowKey "5-abc-S1" or RowKey "7-abc-S1", numbered SL_NO 1 and 2.
                            loDataRequest.filterCriteria.Add(new Wrench_DataContract.Utilities.FilterCriteria() { CONDITION_END1 = "", CONDITION_END2 = "", CONDITION_START1 = i == 0 ? "" : " or ", CONDITION_START2 = "", PROPERTY = "RowKey", PROPERTY_VALUE = llXchangeCodes[i].ToString() + "-" + sDirectXchangeCodes + "-" + SystemId, DATA_TYPE = Convert.ToInt32(CEnumerator.DBManager.DataTypes.STRING), OPERATOR = 0, SL_NO = i + 1 });
                        }
                    }
                }
                // When SystemId was empty this posts the same request object used for the first
                // call.
                response = loWebApi.Post<Wrench_DataContract.Utilities.DataRequest, Wrench_DataContract.Utilities.DataResponse>("Xchange/GetXchangeInbox", loDataRequest);
                if (response != null && !string.IsNullOrWhiteSpace(response.Token) && response.DataList != null && response.DataList.Count > 0)
                {
                    loXchangeCommentsDS = CUtility.ConvertDataListToDataSet(response.DataList);
                    // Narrowing happens only for a LOGIN_NAME request whose second result has at
                    // least one "XchangeMoreInfo" row; otherwise the first result is returned
                    // whole.
                    if (!string.IsNullOrEmpty(sDirectXchangeCodes) && loXchangeCommentsDS != null && loXchangeCommentsDS.Tables.Count > 0 && loXchangeCommentsDS.Tables.Contains("XchangeMoreInfo") && loXchangeCommentsDS.Tables["XchangeMoreInfo"].Rows.Count > 0)
                    {
                        string sPartitionIds = string.Empty;
                        // Each partitionKey is escaped, quoted and de-duplicated for an IN list;
                        // e.g. A, O'B, A becomes 'A','O''B'.
                        System.Collections.Generic.List<string> partitions = loXchangeCommentsDS.Tables["XchangeMoreInfo"].AsEnumerable().Select(row => "'" + EscapeQuotes(row.Field<string>("partitionKey")) + "'").Distinct().ToList();
                        if (partitions != null && partitions.Count() > 0)
                        {
                            sPartitionIds = string.Join(",", partitions);
                        }
                        sPartitionIds = sPartitionIds.TrimStart(',');

                        if (loWrMsgDs != null && loWrMsgDs.Tables.Count > 0 && loWrMsgDs.Tables[0].Rows.Count > 0)
                        {
                            if (!string.IsNullOrEmpty(sPartitionIds))
                            {
                                // Keeps only messages whose row key equals one of the partition
                                // keys of the more-info rows.
                                drArrXchange = loWrMsgDs.Tables[0].Select("rowKey in (" + sPartitionIds + ")");
                            }
                            DataSet loMsgClone = new DataSet();
                            // Clone copies the schema only, so the clone starts with empty tables
                            // into which the matches are imported.
                            loMsgClone = loWrMsgDs.Clone();
                            // Remove by name throws when the first result has no "XchangeMoreInfo"
                            // table, and the catch below then reports it.
                            loMsgClone.Tables.Remove("XchangeMoreInfo");
                            if (drArrXchange != null && drArrXchange.Length > 0)
                            {
                                for (int i = 0; i < drArrXchange.Length; i++)
                                {
                                    loMsgClone.Tables[0].ImportRow(drArrXchange[i]);
                                }
                            }
                            // When nothing matched, the clone stays empty and loWrMsgDs keeps its
                            // full, unnarrowed rows.
                            if (loMsgClone != null && loMsgClone.Tables.Count > 0 && loMsgClone.Tables[0].Rows.Count > 0)
                            {
                                loWrMsgDs = loMsgClone;
                            }
                        }


                    }
                }


                // Starts empty so the later Select has a dataset to work on even when the lookup
                // is skipped.
                loXchangeDSParentDS = new DataSet();
                if (loWrMsgDs != null && loWrMsgDs.Tables.Count > 0 && loWrMsgDs.Tables[0].Rows.Count > 0)
                {
                    // The two display columns are added only if absent, so the per-row assignments
                    // below have somewhere to write.
                    if (!loWrMsgDs.Tables[0].Columns.Contains("OrganizationName"))
                    {
                        loWrMsgDs.Tables[0].Columns.Add("OrganizationName", typeof(string));
                    }
                    if (!loWrMsgDs.Tables[0].Columns.Contains("StatusDesc"))
                    {
                        loWrMsgDs.Tables[0].Columns.Add("StatusDesc", typeof(string));
                    }

                    // Each distinct SourceSystemId is escaped and wrapped in the marker text used
                    // here in place of literal quotes, and all of them are joined into one
                    // comma-separated parameter.
                    System.Collections.Generic.List<string> users = loWrMsgDs.Tables[0].AsEnumerable().Select(row => "N*_NCS_SINGLE_QUOTES_*" + EscapeQuotes(row.Field<string>("SourceSystemId")) + "*_NCS_SINGLE_QUOTES_*").Distinct().ToList();
                    if (users != null && users.Count > 0)
                    {
                        loParameters = new List<string>();
                        loParameters.Add(string.Join(",", users));
                        // One query fetches the names for all source systems; its rows are
                        // expected to carry SYSTEM_ID and ORIGIN_NAME, as read below.
                        loXchangeDSParentDS = loAccMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CONFIG, (int)CEnumerator.ConfigSQLCodes.GET_MULTIPLE_ORGANIZATION_NAME, loParameters));
                    }

                    for (int i = 0; i < loWrMsgDs.Tables[0].Rows.Count; i++)
                    {
                        // Only the first matching organization row is used; with no match
                        // OrganizationName stays empty.
                        DataRow[] rows = loXchangeDSParentDS.Tables[0].Select("SYSTEM_ID = '" + EscapeQuotes(loWrMsgDs.Tables[0].Rows[i]["SourceSystemId"].ToString()) + "'");
                        if (rows != null && rows.Length > 0)
                        {
                            loWrMsgDs.Tables[0].Rows[i]["OrganizationName"] = rows[0]["ORIGIN_NAME"].ToString();
                        }

                        // Status 1 is labelled "Import Pending", 2 "Imported", and any other value
                        // leaves StatusDesc blank.
                        Int32.TryParse(loWrMsgDs.Tables[0].Rows[i]["status"].ToString(), out nStatus);
                        if (nStatus == 1)
                        {
                            loWrMsgDs.Tables[0].Rows[i]["StatusDesc"] = "Import Pending";
                        }
                        else if (nStatus == 2)
                        {
                            loWrMsgDs.Tables[0].Rows[i]["StatusDesc"] = "Imported";
                        }


                        #region Checks whether the message is already imported
                        // A message counts as already recorded when the pair of XCHANGE_CODE (the
                        // RowKey) and SOURCE_SYSTEM_ID exists in WRENCH_XCHANGE_HISTORY.
                        loLogin = new DataSet();
                        CSQLManager.MakeParm(ref loLogin, "XCHANGE_CODE", CEnumerator.DBManager.DataTypes.STRING, loWrMsgDs.Tables[0].Rows[i]["RowKey"].ToString(),
                            CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        CSQLManager.MakeParm(ref loLogin, "SOURCE_SYSTEM_ID", CEnumerator.DBManager.DataTypes.STRING, loWrMsgDs.Tables[0].Rows[i]["SourceSystemId"].ToString(),
                            CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        if (loAccMgr.GetRowCount("WRENCH_XCHANGE_HISTORY", "XCHANGE_CODE", loLogin) > 0)
                        {
                            // Only the history insert is skipped; the row was already enriched
                            // above and still appears in the returned list.
                            continue;
                        }
                        else
                        {
                            loWbtDs = new DataSet();
                            CSQLManager.MakeParm(ref loWbtDs, "XCHANGE_CODE", CEnumerator.DBManager.DataTypes.STRING, loWrMsgDs.Tables[0].Rows[i]["RowKey"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            CSQLManager.MakeParm(ref loWbtDs, "SOURCE_SYSTEM_ID", CEnumerator.DBManager.DataTypes.STRING, loWrMsgDs.Tables[0].Rows[i]["SourceSystemId"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            // New history rows get the current time at minute accuracy, STATUS 1,
                            // and the local SystemId as REMARKS.
                            CSQLManager.MakeParm(ref loWbtDs, "CREATED_ON", CEnumerator.DBManager.DataTypes.DATE, lTools.GetDate(CEnumerator.TimeAccuracy.MINUTE), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            CSQLManager.MakeParm(ref loWbtDs, "STATUS", CEnumerator.DBManager.DataTypes.INT, 1.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            CSQLManager.MakeParm(ref loWbtDs, "REMARKS", CEnumerator.DBManager.DataTypes.STRING, SystemId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);

                            // Statements are collected rather than run so that all new messages
                            // are inserted together in one ExecuteSQL call.
                            loWbtQueries.Add(CSQLManager.GetSQL("WRENCH_XCHANGE_HISTORY", loWbtDs));
                        }
                        #endregion

                    }
                    // Commits the added column values so the dataset carries no pending row
                    // changes into the conversion.
                    loWrMsgDs.AcceptChanges();
                }

                #region Execution of insert queries in updation table
                if (loWbtQueries.Count() > 0)
                {
                    // If the batch fails, the fetched rows are discarded and the empty response is
                    // returned after finally runs.
                    if (loAccMgr.ExecuteSQL(loWbtQueries) != CEnumerator.ReturnCode.Success)
                    {
                        moBaton.Messages.
                          Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_XCHANGE,
                                                     (int)CEnumerator.XchangeMessage.FETCHLISTERROR,
                                                     null, 1));
                        return loDataResponse;
                    }
                }
                #endregion


                if (loWrMsgDs != null && loWrMsgDs.Tables.Count > 0 && loWrMsgDs.Tables[0].Rows.Count > 0)
                {
                    // Converts the enriched, possibly narrowed, first table's dataset into the
                    // list sent back to the caller.
                    loDataResponse.DataList = lTools.DataSetToList(loWrMsgDs);
                }
                #endregion
            }
            catch (Exception _exc)
            {
                // The exception text becomes the parameter of the INSIDE_EXCEPTION message;
                // nothing is rethrown, so the caller only sees the message list.
                loException = new List<string>();
                loException.Add(_exc.Message);
                moBaton.Messages.
                    Add(CMsgManager.GetMessage(CEnumerator.Modules.XCHANGE,
                                               (int)CEnumerator.GenericMessages.INSIDE_EXCEPTION,
                                               loException, 1));
            }
            finally
            {
                // Closes the diagnosis opened at the start, then drops references to the local
                // helpers and datasets.
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                loDataRequest = null;
                response = null;
                loAccMgr = null;
                loWbtDs = null;
                loXchangeDSParentDS = null;
                loWrMsgDs = null;
                loLogin = null;
                loUtility = null;
                lTools = null;
                loException = null;
                loParameters = null;
                loWbtQueries = null;
            }

            return loDataResponse;
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted SQL or DataTable filter
        /// literal, e.g. O'B becomes O''B; null is passed through as null.
        /// </summary>
        private static string EscapeQuotes(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
