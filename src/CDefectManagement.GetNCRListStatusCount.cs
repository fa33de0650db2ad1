/*
 * Counts NCR/defect status rows for the calling user. It reads up to three request properties,
 * looks up the caller's ORIGIN_CODE in USER_MSTR, then picks one of three stored status-count
 * queries. The chosen query receives an order condition and an optional filter clause; depending
 * on the branch it also receives the session user id and a customer id. The result comes back as
 * one table named NCR_STATUS. Success, invalid input and exception text are reported through
 * moBaton.Messages and its ProcessStatus, not through the return value.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using Newtonsoft.Json;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

#endregion

namespace PelvaNix
{
    public partial class CDefectManagement
    {
        /// <summary>
        /// This function use to get NCR list/Defect status counts based on search user entered.
        /// </summary>
        public DataResponse GetNCRListStatusCount(DataRequest oGetNCRDetails)
        {
            // Created before the try so the finally block can record the exit point on every path,
            // including the early return.
            CDiagnostics oDiagnose = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> lString = null;
            List<string> loParm = null;
            List<SQLClass> loSQLList = null;
            DataResponse loResponse = null;
            string lsMessage = string.Empty;
            // -1 means no ORDER_ID was supplied. Any value below 1 later widens the order
            // condition to match every order.
            long llNCRId = -1;
            string lsFilterCondition = string.Empty;
            CUtility oUtility = null;
            DataSet loParms = null;
            string lsOriginCode = string.Empty;
            // Stays 0 unless SHOW_ONLY_MY_NCR carries a long. Only a value of 1 or more selects
            // the my-NCR query.
            long llCustomerId = 0;
            string lsCondition = string.Empty;

            try
            {
                oDiagnose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryPoint);
                loResponse = new DataResponse();
                oDBManager = new CDBManager(ref moBaton);
                oUtility = new CUtility(ref moBaton);
                // A null request is raised as an exception, so the catch block reports it as an
                // Unexpected message carrying the invalid-input text.
                if (oGetNCRDetails == null)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC_NCR_MANAGEMENT, (int)CEnumerator.MessageBankMessages.InvalidInput));
                }
                // Property names are matched case-insensitively through ToUpper, and a value is
                // taken only when it is a long. Other value types leave the defaults in place, and
                // if a name repeats, the last matching long wins.
                for (int liInd = 0; liInd < oGetNCRDetails.objectProperties.Count; liInd++)
                {
                    if (oGetNCRDetails.objectProperties[liInd].PROPERTY is string && ((string)oGetNCRDetails.objectProperties[liInd].PROPERTY).ToUpper().Equals("ORDER_ID"))
                    {
                        if ((oGetNCRDetails.objectProperties[liInd].PROPERTY_VALUE is long))
                        {
                            llNCRId = oGetNCRDetails.objectProperties[liInd].PROPERTY_VALUE;
                        }
                    }
                    else if (oGetNCRDetails.objectProperties[liInd].PROPERTY is string && ((string)oGetNCRDetails.objectProperties[liInd].PROPERTY).ToUpper().Equals("ORIGIN_WISE"))
                    {
                        if ((oGetNCRDetails.objectProperties[liInd].PROPERTY_VALUE is long))
                        {
                            long llOriginWise = oGetNCRDetails.objectProperties[liInd].PROPERTY_VALUE;
                        }
                    }
                    else if (oGetNCRDetails.objectProperties[liInd].PROPERTY is string && ((string)oGetNCRDetails.objectProperties[liInd].PROPERTY).ToUpper().Equals("SHOW_ONLY_MY_NCR"))
                    {
                        if ((oGetNCRDetails.objectProperties[liInd].PROPERTY_VALUE is long))
                        {
                            llCustomerId = oGetNCRDetails.objectProperties[liInd].PROPERTY_VALUE;
                        }
                    }
                }
                loParms = new DataSet();
                // The USER_ID parameter comes from the session in moBaton, not from the request,
                // so the origin code looked up is always the caller's own.
                CSQLManager.MakeParm(ref loParms, "USER_ID", CEnumerator.DBManager.DataTypes.INTEGER, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                // GetFieldValue answers Failure when no row matches, as CDefectManagement.GetSnagList/26/45 compare for the same read (NoRecordsFound is NoData).
                if (oDBManager.GetFieldValue("USER_MSTR", "ORIGIN_CODE", ref lsOriginCode, loParms) == CEnumerator.ReturnCode.Failure)
                {
                    // This path returns the empty response created above, with ProcessStatus set
                    // to invalid input; no query runs.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC_NCR_MANAGEMENT,
                        (int)CEnumerator.MessageBankMessages.InvalidInput));

                    moBaton.Messages.ProcessStatus = CEnumerator.MessageManagerStates.INVALID_INPUT.GetHashCode();
                    return loResponse;
                }
                // The MakeFilterCondition output is wrapped so it can be appended to a WHERE
                // clause; for example "STATUS = 1" becomes " AND ( STATUS = 1 )". An empty result
                // leaves the filter as an empty string.
                if (oGetNCRDetails.filterCriteria != null && oGetNCRDetails.filterCriteria.Count > 0)
                {
                    lsFilterCondition = oUtility.MakeFilterCondition(oGetNCRDetails.filterCriteria);
                    if (lsFilterCondition.Length > 0)
                    {
                        lsFilterCondition = " AND " + "( " + lsFilterCondition + " )";
                    }
                }
                loSQLList = new List<SQLClass>();
                // This text is spliced into the query. A missing ORDER_ID or 0 gives "> 0", which
                // matches every order, while ORDER_ID 42 gives "=42".
                lsCondition = llNCRId < 1 ? "> 0" : "=" + llNCRId;
                // Branch order matters: a customer id of 1 or more takes precedence over the
                // origin code, so even a user with origin "I" gets the my-NCR query.
                if (llCustomerId >= 1)
                {
                    // Parameter positions are the order condition, user id, filter, then customer
                    // id. The stored query text relies on this order.
                    loParm = new List<string>();
                    loParm.Add(lsCondition);
                    loParm.Add(moBaton.iUserId.ToString());
                    loParm.Add((string.IsNullOrEmpty(lsFilterCondition) ? "" : lsFilterCondition));
                    loParm.Add(llCustomerId.ToString());
                    loSQLList.Add(new SQLClass() { Query = CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC_NCR_MANAGEMENT, (int)CEnumerator.NCRManagementFunctions.QUERY_CONFIRM_NCR_LIST_STATUS_COUNT_MY_NCR, loParm), TableName = "NCR_STATUS" });
                }
                else if (lsOriginCode.Equals("I"))
                {
                    // Origin "I" uses a query that takes only the order condition and the filter,
                    // with no user id.
                    loParm = new List<string>();
                    loParm.Add(lsCondition);
                    loParm.Add((string.IsNullOrEmpty(lsFilterCondition) ? "" : lsFilterCondition));
                    loSQLList.Add(new SQLClass() { Query = CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC_NCR_MANAGEMENT, (int)CEnumerator.NCRManagementFunctions.QUERY_CONFIRM_NCR_LIST_STATUS_COUNT_ALL_ADMIN, loParm), TableName = "NCR_STATUS" });
                }
                else if (!lsOriginCode.Equals("I"))
                {
                    // Parameter positions are the order condition, session user id, then filter.
                    loParm = new List<string>();
                    loParm.Add(lsCondition);
                    loParm.Add(moBaton.iUserId.ToString());
                    loParm.Add((string.IsNullOrEmpty(lsFilterCondition) ? "" : lsFilterCondition));
                    loSQLList.Add(new SQLClass() { Query = CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC_NCR_MANAGEMENT, (int)CEnumerator.NCRManagementFunctions.QUERY_CONFIRM_NCR_LIST_STATUS_COUNT, loParm), TableName = "NCR_STATUS" });
                }
                // When a query was queued, the response from GetData replaces the empty one
                // created at the start.
                if (loSQLList.Count > 0)
                {
                    loResponse = oDBManager.GetData(loSQLList, false);
                }
                // Success is set only after GetData returns without throwing; the catch path never
                // sets a status here.
                moBaton.Messages.ProcessStatus = CEnumerator.MessageManagerStates.SUCCESS.GetHashCode();
            }
            catch (Exception ex)
            {
                // The exception message becomes the argument of the Unexpected message. loResponse
                // keeps whatever it held, usually the empty response from the start.
                lString = new List<string>();
                lString.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC_NCR_MANAGEMENT, (int)CEnumerator.MessageBankMessages.Unexpected, lString));
            }
            finally
            {
                // Runs on all paths, including the early return, so the entry trace at the top
                // always has a matching exit trace.
                oDiagnose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitPoint);
                oDiagnose = null;
                oDBManager = null;
                lString = null;
                loParm = null;
                loSQLList = null;
            }

            return loResponse;
        }
    }
}
