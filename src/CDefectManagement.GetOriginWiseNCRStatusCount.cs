/*
 * Returns NCR status counts for one order, where a positive ORDER_ID is mandatory. The caller's
 * ORIGIN_CODE from USER_MSTR chooses between two stored queries. Origin "I" gets
 * GET_NCR_STATUS_FOR_ENG, which takes the order id and filter; any other origin gets
 * GET_NCR_STATUS_FOR_OTHER_THAN_ENG, which also takes the session user id. The result table is
 * named NCR_STATUS. Outcomes are reported through moBaton.Messages, with ProcessStatus set to the
 * int value of the Error or Success return code.
 */
namespace PelvaNix
{
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using Wrench_DataContract;
    using Wrench_DataContract.Utilities;
    using Wrench_MessageBank;
    using Wrench_Shared;
    using Wrench_SQLBank;
    using Wrench_Utilities;
    public partial class CDefectManagement
    {
        public DataResponse GetOriginWiseNCRStatusCount(DataRequest oGetNCRDetails)
        {
            // Created outside the try so the finally block can log the Stop trigger on every path.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = null;
            List<string> oMessageParams = null;
            List<string> arrParams = null;
            List<SQLClass> diXmlSQL = null;
            DataResponse oResponse = null;
            string strQuery = string.Empty;
            // -1 marks that no order was supplied; the check below rejects anything under 1.
            long lngProjectId = -1;
            string strFilter = string.Empty;
            CUtility oConvUtlty = null;
            DataSet dsParams = null;
            String sLoginOriginCode = String.Empty;
            try
            {

                oDiag.WrenchDiagnosis();

                oResponse = new DataResponse();
                oDBMgr = new CDBManager(ref moBaton);
                oConvUtlty = new CUtility(ref moBaton);
                // A null request is thrown rather than added directly, so it reaches the caller as
                // the exception-in-get-NCR-list message carrying the mandatory-criteria text.
                if (oGetNCRDetails == null)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.NCR_MGMT, CNCRMgmtMsgCodes.NCR_MGMT_MSG_MANDATORY_FILTER_CRITERIA));
                }
                for (int index = 0; index < oGetNCRDetails.objectProperties.Count; index++)
                {
                    // Only a long value for ORDER_ID is accepted. An int or a string leaves
                    // lngProjectId at -1 and leads to the mandatory-filter error. If the name
                    // repeats, the last match wins.
                    if (oGetNCRDetails.objectProperties[index].PROPERTY is string && oGetNCRDetails.objectProperties[index].PROPERTY.ToUpper().Equals("ORDER_ID") && oGetNCRDetails.objectProperties[index].PROPERTY_VALUE is long)
                    {
                        lngProjectId = oGetNCRDetails.objectProperties[index].PROPERTY_VALUE;
                    }
                }
                // Without a positive order id, no query runs and the empty response is returned
                // with Error status.
                if (lngProjectId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NCR_MGMT, CNCRMgmtMsgCodes.NCR_MGMT_MSG_MANDATORY_FILTER_CRITERIA), "", -1, -1, "", 1);
                    moBaton.Messages.ProcessStatus = unchecked((int)CEnumerator.ReturnCode.Error);
                    return oResponse;
                }


                dsParams = new DataSet();
                // The origin lookup is keyed on the session user from moBaton, not on anything in
                // the request.
                CSQLManager.MakeParm(ref dsParams, "USER_ID", CEnumerator.DBManager.DataTypes.INT, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                // Return codes are compared as ints, and only the Error code stops here. Any other
                // result proceeds with whatever sLoginOriginCode now holds; it starts as an empty
                // string.
                if (unchecked((int)oDBMgr.GetFieldValue<string>("USER_MSTR", "ORIGIN_CODE", ref sLoginOriginCode, dsParams)) == unchecked((int)CEnumerator.ReturnCode.Error))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NCR_MGMT, CNCRMgmtMsgCodes.NCR_MGMT_MSG_MANDATORY_FILTER_CRITERIA), "", -1, -1, "", 1);
                    moBaton.Messages.ProcessStatus = unchecked((int)CEnumerator.ReturnCode.Error);
                    return oResponse;
                }

                if (oGetNCRDetails.filterCriteria != null && oGetNCRDetails.filterCriteria.Count > 0)
                {
                    strFilter = oConvUtlty.MakeFilterCondition(oGetNCRDetails.filterCriteria);
                    // For example, a filter "X = 1" becomes " AND ( X = 1 )", ready to append to
                    // the query's WHERE clause.
                    if (strFilter.Length > 0) { strFilter = " AND " + "( " + strFilter + " )"; }
                }

                diXmlSQL = new List<SQLClass>();
                // String.Equals is case-sensitive, so only an uppercase "I" selects
                // GET_NCR_STATUS_FOR_ENG; "i" falls to the other branch.
                if (sLoginOriginCode.Equals("I"))
                {
                    arrParams = new List<string>();
                    // Parameter positions are the order id, then the filter or an empty string.
                    arrParams.Add(lngProjectId.ToString());
                    arrParams.Add(string.IsNullOrEmpty(strFilter) ? "" : strFilter);
                    diXmlSQL.Add(new SQLClass()
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.NCR_MGMT, CNCRMgmtSQLCodes.GET_NCR_STATUS_FOR_ENG, arrParams),
                        TableName = "NCR_STATUS"
                    });
                }
                else if (!sLoginOriginCode.Equals("I"))
                {
                    arrParams = new List<string>();
                    // Parameter positions are the order id, the session user id, then the filter.
                    arrParams.Add(lngProjectId.ToString());
                    arrParams.Add(moBaton.iUserId.ToString());
                    arrParams.Add(string.IsNullOrEmpty(strFilter) ? "" : strFilter);
                    diXmlSQL.Add(new SQLClass()
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.NCR_MGMT, CNCRMgmtSQLCodes.GET_NCR_STATUS_FOR_OTHER_THAN_ENG, arrParams),
                        TableName = "NCR_STATUS"
                    });
                }

                if (diXmlSQL.Count > 0)
                {
                    oResponse = oDBMgr.GetData(diXmlSQL, false);
                }
                // Reached only after GetData returns without throwing; both early returns skip it
                // and keep the Error status.
                moBaton.Messages.ProcessStatus = unchecked((int)CEnumerator.ReturnCode.Success);
            }
            catch (Exception ex)
            {
                // The exception text becomes the message argument. ProcessStatus is not set on
                // this path, and oResponse keeps its last value.
                oMessageParams = new List<string>();
                oMessageParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NCR_MGMT, CNCRMgmtMsgCodes.NCR_MGMT_MSG_EXCEPTION_IN_GET_NCR_LIST, oMessageParams), "", -1, -1, "", 1);

            }
            finally
            {
                // Runs on every path, including both early returns.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                oDiag = null;
                oDBMgr = null;
                oMessageParams = null;
                arrParams = null;
                diXmlSQL = null;
            }
            return oResponse;

        }
    }
}
