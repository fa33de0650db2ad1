/*
 * Two list readers on CTender follow the same pattern. Each reads typed values from the request's
 * property list, turns any filter criteria into an AND clause, fills positional parameters for one
 * SQL template and runs it through CDBManager, reporting status on moBaton. GetTenderList reads an
 * order id and a category, and for category 2 it also starts ProcessReverseBidAutoClose on a
 * background task that uses its own copy of the baton. GetTenderRevisions requires a positive
 * tender id and returns the revision rows for it.
 */
namespace PelvaNix
{
    using System;
    using System.Collections.Generic;
    using Wrench_DataContract.Utilities;
    using Wrench_MessageBank;
    using Wrench_SQLBank;
    using Wrench_Utilities;
    using Wrench_Shared;
    using System.Threading.Tasks;

    public partial class CTender
    {

        /// <summary>
        /// oReturn is still null on the early exit and after any exception thrown before GetData,
        /// so callers get null rather than an empty response.
        /// </summary>
        public DataResponse GetTenderList(DataRequest ogetTenderListRequest)
        {
            var wrench = new CDiagnostics(ref this.moBaton);
            CUtility utility = null;
            List<string> asParameters = null;
            List<string> args = null;
            Dictionary<string, string> asSQLRequest = null;
            DataResponse oReturn = null;
            string filterString = string.Empty;
            // Both ids stay -1 when not supplied, and -1 is still passed to the query as text.
            long iORDER_ID_T = -1;
            long lCATEGORY_ID_T = -1;
            var oTools = new CTools(ref moBaton);
            try
            {
                wrench.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Check_In);

                if (ogetTenderListRequest is null || ogetTenderListRequest.objectProperties is null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, (CEnumerator.ReturnCode)(-1));
                    moBaton.Messages.ProcessStatus = -1;
                    return oReturn;
                }

                for (int iLoop = 0; iLoop < ogetTenderListRequest.objectProperties.Count; iLoop++)
                {
                    // Only values boxed as long are taken, so an int ORDER_ID or CATEGORY is
                    // ignored. If a name repeats, the last long value wins.
                    if (ogetTenderListRequest.objectProperties[iLoop].PROPERTY is string && ogetTenderListRequest.objectProperties[iLoop].PROPERTY.ToUpper() == "ORDER_ID")
                    {
                        if (ogetTenderListRequest.objectProperties[iLoop].PROPERTY_VALUE is long)
                        {
                            iORDER_ID_T = ogetTenderListRequest.objectProperties[iLoop].PROPERTY_VALUE;
                        }
                    }

                    if (ogetTenderListRequest.objectProperties[iLoop].PROPERTY is string && ogetTenderListRequest.objectProperties[iLoop].PROPERTY.ToUpper() == "CATEGORY")
                    {
                        if (ogetTenderListRequest.objectProperties[iLoop].PROPERTY_VALUE is long)
                        {
                            lCATEGORY_ID_T = ogetTenderListRequest.objectProperties[iLoop].PROPERTY_VALUE;
                        }
                    }
                }

                utility = new CUtility(ref moBaton);
                if(!(ogetTenderListRequest.filterCriteria is null) && ogetTenderListRequest.filterCriteria.Count > 0)
                {
                    filterString = utility.MakeFilterCondition(ogetTenderListRequest.filterCriteria);
                    if (filterString.Length > 0)
                    {
                        // For example, a condition "A = 1" becomes " AND ( A = 1 )", which the SQL
                        // text appends after its own conditions.
                        filterString = " AND " + "( " + filterString + " )";
                    }
                }

                asSQLRequest = new Dictionary<string, string>();
                args = new List<string>();
                // Template 1 takes four positional parameters: order id, category, filter clause,
                // then the language-specific DESCRIPTION field.
                args.Add(iORDER_ID_T.ToString());
                args.Add(lCATEGORY_ID_T.ToString());

                if(filterString.Length > 0)
                {
                    args.Add(filterString);
                }
                else
                {
                    args.Add(string.Empty); // Always ensure that 3rd parameter is either filer string or blank string.
                }
                args.Add(oTools.GetLanguageSpecificField("DESCRIPTION"));

                asSQLRequest.Add("TENDER_LIST", CSQLManager.GetSQL(CEnumerator.Modules.Tender, 1, args));

                CDBManager oCDBManagerGetTenderList = new CDBManager(ref moBaton);
                oReturn = oCDBManagerGetTenderList.GetData(asSQLRequest);

                // Success is set before the background step, so starting that task does not affect
                // the status of this call.
                moBaton.Messages.ProcessStatus = 1;

                // Category 2 triggers the reverse-bid auto-close after the list has been read.
                if (lCATEGORY_ID_T == 2)
                {
                    utility = new CUtility(ref moBaton);
                    // The task gets its own baton copy and CTender instance, so its work does not
                    // share moBaton with this call. The task is not awaited, and its exceptions
                    // never reach this catch.
                    CBaton oThreadBaton = utility.CopyBaton(moBaton);
                    CTender oTenderThread = new CTender(ref oThreadBaton);
                    Task.Factory.StartNew(() =>
                    {
                        oTenderThread.ProcessReverseBidAutoClose();
                    });
                }

            }
            catch (Exception oExp)
            {
                asParameters = new List<string>();
                asParameters.Add(oExp.Message);
                // The exception text becomes the parameter of message 1. Nothing is rethrown and
                // the status is not set here.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 1, asParameters), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, (CEnumerator.ReturnCode)(-1));
            }
            finally
            {
                wrench.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Check_Out);
                wrench = null;
                asParameters = null;
                args = null;
                asSQLRequest = null;
                utility = null;
            }
            return oReturn;
        }

        /// <summary>
        /// Returns null on the early exits. Only the tender id and filter criteria are read from
        /// the request.
        /// </summary>
        public DataResponse GetTenderRevisions(DataRequest ogetTenderRevisionsRequest)
        {
            var wrench = new CDiagnostics(ref moBaton);
            List<string> asParameters = null;
            List<string> args = null;
            Dictionary<string, string> asSQLRequest = null;
            DataResponse oReturn = null;
            string filterString = string.Empty;
            long iTENDER_ID_T = -1;
            string sTENDER_ID_T = string.Empty;

            CUtility utility = null;

            try
            {
                wrench.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Check_In);

                if (ogetTenderRevisionsRequest is null || ogetTenderRevisionsRequest.objectProperties is null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, (CEnumerator.ReturnCode)(-1));
                    moBaton.Messages.ProcessStatus = -1;
                    return oReturn;
                }

                for (int iLoop = 0; iLoop < ogetTenderRevisionsRequest.objectProperties.Count; iLoop++)
                {
                    if (ogetTenderRevisionsRequest.objectProperties[iLoop].PROPERTY is string && ogetTenderRevisionsRequest.objectProperties[iLoop].PROPERTY.ToUpper() == "TENDER_ID")
                    {
                        // Only a long value is taken, so a TENDER_ID sent as int leaves the id at
                        // -1, and the request is rejected below.
                        if (ogetTenderRevisionsRequest.objectProperties[iLoop].PROPERTY_VALUE is long)
                        {
                            iTENDER_ID_T = ogetTenderRevisionsRequest.objectProperties[iLoop].PROPERTY_VALUE;
                        }
                    }
                }

                // Only a positive id gives sTENDER_ID_T a value. For example, 0 leaves it empty
                // and triggers message 2.
                if (iTENDER_ID_T > 0)
                {
                    sTENDER_ID_T = iTENDER_ID_T.ToString();
                }

                utility = new CUtility(ref moBaton);
                if ((ogetTenderRevisionsRequest.filterCriteria != null) && (ogetTenderRevisionsRequest.filterCriteria.Count > 0))
                {
                    filterString = utility.MakeFilterCondition(ogetTenderRevisionsRequest.filterCriteria);
                    if (filterString.Length > 0)
                    {
                        filterString = " AND " + "( " + filterString + " )";
                    }
                }

                // This check comes after the filter is built, so filter construction runs even for
                // a request that is then rejected.
                if (string.IsNullOrEmpty(sTENDER_ID_T))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, (CEnumerator.ReturnCode)(-1));
                    moBaton.Messages.ProcessStatus = -1;
                    return oReturn;
                }

                asSQLRequest = new Dictionary<string, string>();
                CDBManager oCDBManagerGetTenderRevisions = new CDBManager(ref moBaton);

                args = new List<string>();
                // Template 12 takes two positional parameters: the tender id, then the filter
                // clause or an empty string.
                args.Add(iTENDER_ID_T.ToString());

                if (filterString.Length > 0)
                {
                    args.Add(filterString);
                }
                else
                {
                    args.Add(string.Empty); // Always ensure that 2nd parameter is either filer string or blank string.
                }

                asSQLRequest.Add("TENDER_REVISION", CSQLManager.GetSQL(CEnumerator.Modules.Tender, 12, args));
                oReturn = oCDBManagerGetTenderRevisions.GetData(asSQLRequest);

                moBaton.Messages.ProcessStatus = 1;

            }
            catch (Exception oException)
            {
                asParameters = new List<string>();
                asParameters.Add(oException.Message);
                // As in GetTenderList, the error is recorded only as message 1 on the baton, and
                // the caller gets whatever oReturn held.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 1, asParameters), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, (CEnumerator.ReturnCode)(-1));
            }
            finally
            {
                // The Check_Out diagnosis runs on every exit, including the two early returns.
                wrench.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Check_Out);
                wrench = null;
                asParameters = null;
                args = null;
                asSQLRequest = null;
                utility = null;
            }

            return oReturn;
        }
    }
}
