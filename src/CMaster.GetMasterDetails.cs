/*
 * Reads one configured master table and returns its rows. The caller names the master through
 * request properties. Both public methods look up the master's table name and field list with
 * stored BANK statements 80 and 83, build a SELECT from them in a dictionary keyed by table name,
 * and run that dictionary through CDBManager to get the DataResponse. GetMasterList can add a
 * filter and sort order from the request. GetMasterDetails instead restricts the rows to one or
 * more object ids, using the field and data type that BANK statement 84 returns. Errors are added
 * to moBaton.Messages and are not thrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using Enumerator = Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CMaster
    {
        /// <summary>
        /// Returns every row of a master's table, optionally filtered and sorted. Errors are
        /// reported through moBaton.Messages and the response is still returned.
        /// </summary>
        public DataResponse GetMasterList(DataRequest oDataRequest)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref this.moBaton);
            CUtility oUtility = new CUtility(ref this.moBaton);

            List<string> loParam = null;
            List<string> loSQLParams = null;
            List<string> loSQLs = null;
            CDBManager oDBManager = null;
            DataSet loDataSet = null;
            int iMASTER_ID = -1;

            Dictionary<string, string> loSQLDictionary = null;
            string sTableName = string.Empty;

            DataResponse oDataResponse = new DataResponse();
            string sFilter = string.Empty;
            string sSortBy = string.Empty;
            try
            {
                oDiagnostics.WrenchDiagnosis();
                oDataResponse = new DataResponse();
                oDBManager = new CDBManager(ref moBaton);
                loSQLDictionary = new Dictionary<string, string>();

                // The token is copied early so that an error return still echoes it. The response
                // from the final query replaces this object on success.
                oDataResponse.Token = oDataRequest.Token;

                #region " AssemblPropertyValues "

                // Only MASTER_ID is read from the properties. A value that is not numeric makes
                // Convert.ToInt32 throw, and the catch reports it. If the property is absent, the
                // lookup runs with -1.
                if (oDataRequest.objectProperties != null && oDataRequest.objectProperties.Count > 0)
                {
                    for (int liCount = 0; liCount < oDataRequest.objectProperties.Count; liCount++)
                    {
                        switch (Convert.ToString(oDataRequest.objectProperties[liCount].PROPERTY))
                        {
                            case "MASTER_ID":
                                iMASTER_ID = Convert.ToInt32(oDataRequest.objectProperties[liCount].PROPERTY_VALUE);
                                break;
                            default:
                                break;
                        }
                    }
                }
                #endregion
                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    // The WHERE keyword is added only when the utility produced a condition. An
                    // empty result leaves the filter blank, so no dangling WHERE is emitted.
                    sFilter = oUtility.MakeFilterCondition(oDataRequest.filterCriteria);
                    if (sFilter.Length > 0)
                    {
                        sFilter = " WHERE " + sFilter;
                    }
                }
                if (oDataRequest.sortByProperties != null && oDataRequest.sortByProperties.Count > 0)
                {
                    // Only names matching the pattern are kept, so ["NAME", "a;b"] joins to
                    // "NAME". If every name is rejected, the sort text is empty and the method
                    // takes the unsorted path.
                    sSortBy = string.Join(",", oDataRequest.sortByProperties.Where(sColumn => sColumn != null && Regex.IsMatch(sColumn, @"^[A-Za-z_][A-Za-z0-9_\.\[\]]*$")));
                }

                loSQLParams = new List<string>();
                loParam = new List<string>();

                // Both statements receive the same single parameter, the master id as text.
                loSQLParams.Add(iMASTER_ID.ToString());
                loParam.Add(CSQLManager.GetSQL(Modules.BANK, 80, loSQLParams));
                loParam.Add(CSQLManager.GetSQL(Modules.BANK, 83, loSQLParams));

                loDataSet = new DataSet();
                // The first table is expected to carry TABLE_NAME and the second FILED_LIST. Only
                // the first row of each is used.
                loDataSet = oDBManager.GetData(loParam,false);

                // When the master is not found, no entry is added and the final query runs with an
                // empty dictionary.
                if (loDataSet != null && loDataSet.Tables.Count > 0 && loDataSet.Tables[0].Rows.Count > 0 && loDataSet.Tables[1].Rows.Count > 0)
                {
                    sTableName = loDataSet.Tables[0].Rows[0]["TABLE_NAME"].ToString();
                    if (sSortBy.Length > 0)
                    {
                        // The filter is placed inside the SELECT before MakeOrder appends the
                        // sort, which always uses ascending order.
                        loSQLDictionary.Add(sTableName, CSQLManager.MakeOrder("SELECT " + loDataSet.Tables[1].Rows[0]["FILED_LIST"].ToString() + " FROM " + sTableName + sFilter, sSortBy, DBManager.OrderBy.ASC));

                    }
                    else
                    {
                        loSQLDictionary.Add(sTableName, "SELECT " + loDataSet.Tables[1].Rows[0]["FILED_LIST"].ToString() + " FROM " + sTableName);
                    }
                }

                // In the unsorted path the filter is appended afterwards. For example, "SELECT A,B
                // FROM T" becomes "SELECT A,B FROM T WHERE …". The ContainsKey test skips the
                // append when the master was not found.
                if (sFilter.Trim().Length > 0 && sSortBy.Length == 0 && loSQLDictionary.ContainsKey(sTableName)) { loSQLDictionary[sTableName] += sFilter; }

                oDataResponse = oDBManager.GetData(loSQLDictionary);

                // Success is set whenever no exception occurred, even if the dictionary was empty.
                moBaton.Messages.ProcessStatus = (int)Enumerator.ProcessStatus.SUCCESS;
            }
            catch (Exception ex)
            {
                loSQLs = new List<string>();
                loSQLs.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BANK, 1, loSQLs), string.Empty, -1, -1, string.Empty, ReferType.SCREENSHOT, null, Enumerator.MessageType.ERROR, null, Enumerator.ReturnCode.UNSUCCESSFUL, null);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EXIT);
                oDiagnostics = null;
                oDBManager = null;
                loParam = null;
                loSQLs = null;
                loSQLParams = null;
                loDataSet = null;
                loSQLDictionary = null;
                oUtility = null;
            }
            return oDataResponse;
        }


        /// <summary>
        /// Returns the rows of a master's table whose object field matches one id or a list of ids.
        /// Both MASTER_ID and OBJECT_ID are required.
        /// </summary>
        public DataResponse GetMasterDetails(DataRequest oDataRequest)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref this.moBaton);
            CDBManager oDBManager = null;
            DataResponse oDataResponse = new DataResponse();
            DataSet loDataSet = null;
            List<string> loSQLs = null;
            List<string> loSQLParams = null;
            List<string> loParam = null;
            List<object> loResultList = null;
            Dictionary<string, string> loSQLDictionary = null;
            int liDATA_TYPE = -1;
            long liMASTER_ID = -1;
            object oOutput = null;
            string sTABLE_NAME = string.Empty;
            string sCheckField = string.Empty;
            string sFilter = string.Empty;
            CTools oTools = new CTools(ref moBaton);
            try
            {
                oDiagnostics.WrenchDiagnosis();
                oDataResponse = new DataResponse();
                oDBManager = new CDBManager(ref moBaton);
                loSQLDictionary = new Dictionary<string, string>();

                oDataResponse.Token = oDataRequest.Token;

                #region " AssemblPropertyValues "

                if (oDataRequest.objectProperties != null && oDataRequest.objectProperties.Count > 0)
                {
                    for (int liCount = 0; liCount < oDataRequest.objectProperties.Count; liCount++)
                    {
                        // Property names are compared in upper case, so "master_id" also matches.
                        if (((oDataRequest.objectProperties[liCount].PROPERTY is string) &&
                            (Convert.ToString(oDataRequest.objectProperties[liCount].PROPERTY).ToUpper().Equals("MASTER_ID"))))
                        {
                            // Only a boxed long is accepted. Any other value, including an int, is
                            // ignored and leaves the id at -1, so the guard below rejects the
                            // request.
                            if (oDataRequest.objectProperties[liCount].PROPERTY_VALUE is long)
                            {
                                liMASTER_ID = Convert.ToInt64(oDataRequest.objectProperties[liCount].PROPERTY_VALUE);
                            }
                        }
                        else if (((oDataRequest.objectProperties[liCount].PROPERTY is string) &&
                            (Convert.ToString(oDataRequest.objectProperties[liCount].PROPERTY).ToUpper().Equals("OBJECT_ID"))))
                        {
                            // A later OBJECT_ID entry overwrites the earlier value of the same
                            // kind. A single value and a list can both end up set.
                            if ((oDataRequest.objectProperties[liCount].PROPERTY_VALUE is long) || (oDataRequest.objectProperties[liCount].PROPERTY_VALUE is string))
                            {
                                oOutput = oDataRequest.objectProperties[liCount].PROPERTY_VALUE;
                            }
                            else if (IsLongList(oDataRequest.objectProperties[liCount].PROPERTY_VALUE))
                            {
                                loResultList = new List<object>();
                                loResultList.AddRange(oDataRequest.objectProperties[liCount].PROPERTY_VALUE);
                            }
                            else if (oDataRequest.objectProperties[liCount].PROPERTY_VALUE.ToObject<List<string>>() is List<string>)
                            {
                                loResultList = new List<object>();
                                loResultList.AddRange(oDataRequest.objectProperties[liCount].PROPERTY_VALUE.ToObject<List<string>>());
                            }
                        }
                    }
                }

                #endregion


                // When either id is missing, message BANK 2 is added and the response carries only
                // the token. ProcessStatus is not set, and the finally block still runs.
                if (liMASTER_ID < 0 || (oOutput == null && loResultList == null))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BANK, 2, null), string.Empty, -1, -1, string.Empty, ReferType.SCREENSHOT, null, Enumerator.MessageType.ERROR, null, Enumerator.ReturnCode.UNSUCCESSFUL, null);
                    return oDataResponse;
                }

                loSQLParams = new List<string>();
                loParam = new List<string>();

                loSQLParams.Add(liMASTER_ID.ToString());
                loParam.Add(CSQLManager.GetSQL(Modules.BANK, 80, loSQLParams));
                loParam.Add(CSQLManager.GetSQL(Modules.BANK, 83, loSQLParams));

                loDataSet = new DataSet();
                loDataSet = oDBManager.GetData(loParam, false);

                if (loDataSet != null && loDataSet.Tables.Count > 0 && loDataSet.Tables[0].Rows.Count > 0 && loDataSet.Tables[1].Rows.Count > 0)
                {
                    sTABLE_NAME = loDataSet.Tables[0].Rows[0]["TABLE_NAME"].ToString();
                    loSQLDictionary.Add(sTABLE_NAME, "SELECT " + loDataSet.Tables[1].Rows[0]["FILED_LIST"].ToString()+ " FROM " + sTABLE_NAME);
                }

                // An OBJECT_ID given as an empty list passes the guard but skips this block, so
                // the query returns all rows of the table unfiltered.
                if (oOutput != null || (loResultList != null && loResultList.Count > 0))
                {
                    // The language-specific field name becomes the second parameter, after the
                    // master id that was already added, for statement 84.
                    loSQLParams.Add(oTools.GetLanguageSpecificField("PROPERTY_NAME"));
                    loParam = new List<string>();
                    loParam.Add(CSQLManager.GetSQL(Modules.BANK, 84, loSQLParams));

                    loDataSet = new DataSet();
                    loDataSet = oDBManager.GetData(loParam, false);

                    if (loDataSet != null && loDataSet.Tables.Count > 0 && loDataSet.Tables[0].Rows.Count > 0)
                    {
                        // If DATA_TYPE does not parse, TryParse sets it to 0, and that 0 is passed
                        // to TypeConvertion.
                        int.TryParse(loDataSet.Tables[0].Rows[0]["DATA_TYPE"].ToString(), out liDATA_TYPE);

                        // A list takes precedence over a single value when both were supplied.
                        if (loResultList != null && loResultList.Count > 0)
                        {
                            sFilter = string.Empty;
                            for (int liLCount = 0; liLCount < loResultList.Count; liLCount++)
                            {
                                // For ids 5 and 7 and field OBJ_ID, this builds "(OBJ_ID = x OR
                                // OBJ_ID = y", with each value rendered by TypeConvertion. The
                                // closing parenthesis is added on append.
                                sFilter += (sFilter.Length == 0 ? "(" : " OR ") + loDataSet.Tables[0].Rows[0]["FIELD_NAME"].ToString() + " = " + TypeConvertion(liDATA_TYPE, loResultList[liLCount]);
                            }

                            // The += reads the existing entry for the table, so it needs the first
                            // lookup to have added it. Otherwise the read throws and the catch
                            // reports it.
                            loSQLDictionary[sTABLE_NAME] += " WHERE " + sFilter + ")";
                        }
                        else if (oOutput != null)
                        {
                            loSQLDictionary[sTABLE_NAME] += " WHERE " + loDataSet.Tables[0].Rows[0]["FIELD_NAME"].ToString() + " = " + TypeConvertion(liDATA_TYPE, oOutput);
                        }
                    }
                }
                oDataResponse = oDBManager.GetData(loSQLDictionary);

                moBaton.Messages.ProcessStatus = (int)Enumerator.ProcessStatus.SUCCESS;
            }
            catch (Exception ex)
            {
                loSQLs = new List<string>();
                loSQLs.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BANK, 1, loSQLs), string.Empty, -1, -1, string.Empty, ReferType.SCREENSHOT, null, Enumerator.MessageType.ERROR, null, Enumerator.ReturnCode.UNSUCCESSFUL, null);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EXIT);
                oDiagnostics = null;
                oDBManager = null;
                loSQLParams = null;
                loSQLs = null;
                loParam = null;
                loDataSet = null;
                loSQLDictionary = null;
                oTools = null;
            }
            return oDataResponse;
        }

        /// <summary>
        /// Tests whether the dynamic value converts to a list of longs. Any exception from the
        /// conversion, for example from non-numeric elements, yields false instead of propagating.
        /// </summary>
        private static bool IsLongList(dynamic oValue)
        {
            try
            {
                return oValue.ToObject<List<long>>() is List<long>;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
