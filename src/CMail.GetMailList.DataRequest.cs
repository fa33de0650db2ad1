/*
 * Reads table, ordering, operation-id, paging and filter values from the request and builds a mail
 * search from Mail SQL template 66. It wraps that search in a ROW_NUMBER paging query and fetches
 * it under the key MAIL_DETAILS in one GetData call. On any exception, a MailDetailsNotFound error
 * carrying the exception text is added to moBaton.Messages, and the response as it stands is
 * returned. Diagnostics are recorded on entry and in finally.
 */
namespace PelvaNix
{
    using Wrench_SQLBank;
    using Wrench_Shared;
    using Microsoft.Exchange.WebServices.Data;
    using Microsoft.Identity.Client;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.DirectoryServices;
    using System.Linq;
    using System.Text.RegularExpressions;
    using Wrench_DataContract;
    using Wrench_Utilities;
    using Wrench_MessageBank;
    using System.Security.Cryptography;
    using static Wrench_Shared.CEnumerator;
    using Wrench_DataContract.Utilities;

    public partial class CMail
    {
        public Wrench_DataContract.Utilities.DataResponse GetMailList(Wrench_DataContract.Utilities.DataRequest oDataRequest)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<string> loFunctionDetails = null;
            List<string> loAccountDetails = null;
            List<string> loQuerySet = null;
            string lcOrder = string.Empty;
            string lcSearchText = null;
            string lcTable = string.Empty;
            List<long> llMailIds = new List<long>();
            CUtility oUtility = null;
            string lcFilter = string.Empty;
            long lnPageSize = -1;
            long lnPageNumber = -1;
            DataResponse oDataResponse = new DataResponse();

            Dictionary<string, string> loQueriesTofetch = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Caller);
                for (int liDRC = 0; liDRC < oDataRequest.objectProperties.Count; liDRC++)
                {

                    // Property names are compared after ToUpper, and a later property with the
                    // same name overwrites an earlier one. SENT_TO and ORDER_BY_FIELDS are taken
                    // only when the value is a string. ROW_COUNT and PAGE_COUNT are taken only
                    // when the value is a boxed long, so any other type leaves them at -1.
                    if (oDataRequest.objectProperties[liDRC].PROPERTY.ToUpper() == "SENT_TO" && (oDataRequest.objectProperties[liDRC].PROPERTY_VALUE != null && oDataRequest.objectProperties[liDRC].PROPERTY_VALUE is string))
                    {
                        lcTable = Convert.ToString(oDataRequest.objectProperties[liDRC].PROPERTY_VALUE);
                    }
                    else if (oDataRequest.objectProperties[liDRC].PROPERTY.ToUpper() == "ORDER_BY_FIELDS" && (oDataRequest.objectProperties[liDRC].PROPERTY_VALUE != null && oDataRequest.objectProperties[liDRC].PROPERTY_VALUE is string))
                    {
                        lcOrder = Convert.ToString(oDataRequest.objectProperties[liDRC].PROPERTY_VALUE);
                    }
                    else if (oDataRequest.objectProperties[liDRC].PROPERTY.ToUpper() == "MAIL_OPERATION_LIST" && oDataRequest.objectProperties[liDRC].PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                    {
                        // The list is rebuilt on each MAIL_OPERATION_LIST match, so the last
                        // occurrence wins.
                        llMailIds = new List<long>();
                        llMailIds.AddRange(oDataRequest.objectProperties[liDRC].PROPERTY_VALUE.ToObject<List<long>>());

                    }

                    else if (oDataRequest.objectProperties[liDRC].PROPERTY.ToUpper() == "ROW_COUNT" && (oDataRequest.objectProperties[liDRC].PROPERTY_VALUE != null && oDataRequest.objectProperties[liDRC].PROPERTY_VALUE is long))
                    {
                        lnPageSize = Convert.ToInt64(oDataRequest.objectProperties[liDRC].PROPERTY_VALUE);
                    }
                    else if (oDataRequest.objectProperties[liDRC].PROPERTY.ToUpper() == "PAGE_COUNT" && (oDataRequest.objectProperties[liDRC].PROPERTY_VALUE != null && oDataRequest.objectProperties[liDRC].PROPERTY_VALUE is long))
                    {
                        lnPageNumber = Convert.ToInt64(oDataRequest.objectProperties[liDRC].PROPERTY_VALUE);
                    }
                }

                string lcMailOprLst = "";

                if (llMailIds.Count() > 0)
                {
                    // The ids are joined with commas, so 3 and 9 give "3,9".
                    lcMailOprLst = string.Join(",", llMailIds);
                }


                oUtility = new CUtility(ref moBaton);

                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    lcFilter = oUtility.MakeFilterCondition(oDataRequest.filterCriteria);


                    if (lcFilter.Length > 0)
                    {
                        // A non-empty filter is wrapped so it can follow the template's own
                        // conditions, e.g. X becomes " AND ( X )".
                        lcFilter = " AND "+"( "+ lcFilter +" )";
                    }
                }

                // The ordering is kept only if it is made up entirely of letters, digits,
                // underscores, dots, square brackets, commas and spaces. Otherwise, including when
                // it is empty, newest-sent-first ordering is used.
                if (string.IsNullOrEmpty(lcOrder) || !Regex.IsMatch(lcOrder, @"^[A-Za-z0-9_\.\[\], ]+$"))
                {
                    lcOrder = "DATE_SENT DESC";
                }



                loQuerySet = new List<string>();
                // Template 66 receives its parameters by position: the table value with single
                // quotes doubled, the operation clause, then the filter clause. Empty strings keep
                // the positions aligned when a clause is absent.
                loQuerySet.Add(lcTable.Replace("'", "''"));

                if (lcMailOprLst.Length > 0)
                {
                    // For ids 3 and 9 this adds "AND OPERATION_ID IN ( 3,9)".
                    loQuerySet.Add("AND OPERATION_ID IN ( " + lcMailOprLst + ")");
                }
                else
                {
                    loQuerySet.Add(string.Empty);
                }

                if (lcFilter.Length > 0)
                {
                    loQuerySet.Add(lcFilter);
                }
                else
                {
                    loQuerySet.Add( string.Empty);
                }

                lcSearchText = CSQLManager.GetSQL(CEnumerator.Modules.Mail, 66, loQuerySet);

                loFunctionDetails = new List<string>();


                // The search becomes a derived table named ROW_NUM with a ROWNUM column numbered
                // in lcOrder order. It then goes through MakePageWise and MakeOrder with
                // OrderBy.None. Page size and number are converted to Int32, so a long outside
                // that range throws and is reported by the catch.
                loFunctionDetails.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + lcOrder + ") AS ROWNUM,* FROM (" + lcSearchText + ") ROW_NUM", Convert.ToInt32(lnPageSize), Convert.ToInt32(lnPageNumber)), lcOrder, DBManager.OrderBy.None));


                CDBManager oDBManager = new CDBManager(ref moBaton);

                loQueriesTofetch = new Dictionary<string, string>();

                loQueriesTofetch.Add("MAIL_DETAILS", loFunctionDetails[0]);

                oDataResponse = oDBManager.GetData(loQueriesTofetch);


                // Success is set only after the query has run without an exception.
                moBaton.Messages.ProcessStatus = (int)(ProcessStatus.Success);
            }
            catch (Exception loException)
            {
                loAccountDetails = new List<string>();
                loAccountDetails.Add(loException.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Mail, (int)CActionResult.MailDetailsNotFound, loAccountDetails, (int)MessageType.Error), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.Failure, null);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Callee);

                // Only locals are cleared here. oDataResponse stays intact for the return below.
                loAccountDetails = null;
                oDiagnostics = null;
                loQuerySet = null;
                loFunctionDetails = null;
            }
            return oDataResponse;
        }
    }
}
