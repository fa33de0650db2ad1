/*
 * Fetches the grouped issue list for one order. It reads ORDER_ID and optional filter criteria
 * from the request, builds a single GROUP_HEADER query from a DMS service template, and runs it
 * through CDBManager. Status and errors go to moBaton. Every exit path jumps to one return label,
 * which is reached only after the finally block closes execution tracking.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Utilities;
using Wrench_FileManager;
using Wrench_MessageBank;

using Wrench_Shared;

using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CDefectManagement
    {


        /// <summary>
        /// Returns null with ProcessStatus -1 on a null request or an exception; otherwise it
        /// returns the query result with ProcessStatus 1.
        /// </summary>
        public DataResponse GetIssueGroupList(DataRequest getIssueGroupListRequest)
        {
            CDiagnostics oCDiag = new CDiagnostics(ref moBaton);
            CUtility oCUtils = null;
            List<string> oParameter = null;
            List<string> oSQLParam = null;
            Dictionary<string, string> oSQL = null;
            DataResponse oReturnDS = null;
            string oFilterCondition = string.Empty;
            long nOrderID = -1;

            try
            {

                oCDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TrackExecutionBegin);

                if (getIssueGroupListRequest == null)

                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DMSSERVICE, 2, null, 1), string.Empty, -1, -1, string.Empty, 1);
                    moBaton.Messages.ProcessStatus = -1;
                    // A goto that leaves the try block still runs finally first, so the tracking
                    // end is recorded before the label returns.
                    goto LABEL_FUNCTION_EXIT;

                }



                //Get filter details



                for (int i = 0; i < getIssueGroupListRequest.objectProperties.Count; i++)
                {
                    // ORDER_ID is matched case-insensitively and counts only when its value is a
                    // long; without it, nOrderID stays -1, and -1 is what the query receives.
                    if ((getIssueGroupListRequest.objectProperties[i].PROPERTY) is string && ((((getIssueGroupListRequest.objectProperties[i].PROPERTY)).ToUpper()) == "ORDER_ID"))
                    {
                        if ((getIssueGroupListRequest.objectProperties[i].PROPERTY_VALUE) is long)
                        {
                            nOrderID = getIssueGroupListRequest.objectProperties[i].PROPERTY_VALUE;

                        }


                    }
                }

                oCUtils = new CUtility(ref moBaton);
                if (getIssueGroupListRequest.filterCriteria != null && getIssueGroupListRequest.filterCriteria.Count > 0)
                {
                    oFilterCondition = oCUtils.MakeFilterCondition(getIssueGroupListRequest.filterCriteria);
                    if (oFilterCondition.Length > 0)
                    {
                        // The filter fragment gets its leading AND here; when there are no
                        // criteria, or they produce nothing, the second slot is passed as an empty
                        // string.
                        oFilterCondition = (" AND ") + "( " + oFilterCondition + " )";
                    }
                }

                oSQL = new Dictionary<string, string>();

                oSQLParam = new List<string>();

                // The template takes two arguments in this order, order id then condition, for
                // example ["17", " AND ( STATUS = 1 )"] or ["17", ""].
                oSQLParam.Add(Convert.ToString((nOrderID)));

                if (oFilterCondition.Length > 0)
                {
                    oSQLParam.Add(oFilterCondition);
                }

                else
                {
                    oSQLParam.Add(string.Empty);
                }

                oSQL.Add("GROUP_HEADER", CSQLManager.GetSQL(CEnumerator.Modules.DMSSERVICE, (int)CEnumerator.DMS_DMSSERVICE.GET_GROUPED_DEFECTS, oSQLParam));

             

                oReturnDS = new DataResponse();
                oReturnDS = new CDBManager(ref moBaton).GetData(oSQL, false);
 

                moBaton.Messages.ProcessStatus = 1;
                goto LABEL_FUNCTION_EXIT;

            }
            catch (Exception oEx)
            {
                oParameter = new List<string>();
                oParameter.Add(oEx.Message);
                // An exception adds message 1 with its text, sets status -1, and exits through the
                // same label.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DMSSERVICE, 1, oParameter, 1), string.Empty, -1, -1, string.Empty, 1);
                moBaton.Messages.ProcessStatus = -1;
                goto LABEL_FUNCTION_EXIT;
            }

            finally
            {
                oCDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TrackExecutionEnd);
                oCDiag = null;
                oParameter = null;
                oSQLParam = null;
                oSQL = null;
                oCUtils = null;
            }
        LABEL_FUNCTION_EXIT:
            {
                return oReturnDS;
            }
        }
    }
}
