/*
 * Lists the commitments of one order as a single table named COMMITMENT_LISTS, optionally narrowed
 * by a category id and by the caller's filter criteria. The request properties are scanned for the
 * two ids. CUtility then turns the criteria into a condition, and the ids and condition are passed
 * by position into SQL template 19, which CDBManager runs. A validation failure records a message,
 * sets ProcessStatus to -1 and returns null. An exception only records a message before the
 * response is returned.
 */
using System;
using System.Collections.Generic;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CCost
    {

        /// <summary>
        /// Returns the Commitments matching given criteria
        /// </summary>
        /// <param name="oCommitmentRequest"></param>
        /// <returns></returns>
        public DataResponse GetCommitmentList(DataRequest oCommitmentRequest)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDB = null;
            List<string> Params = null;
            List<string> SQLKeys;
            DataResponse oResponse = null;
            List<ProcessDetail> detailLogs = new List<ProcessDetail>();
            long intCompanyID = -1;
            long intOrdererId = -1;

            CUtility oUtil = new CUtility(ref moBaton);
            string strFilterCond = string.Empty;
            List<SQLClass> collSQLClass = null;

            try
            {
                //Codereview change.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ClassMethodEntering);

                // The database manager is created before validation, so it exists even on the
                // early returns.
                oDB = new CDBManager(ref moBaton);
                collSQLClass = new List<SQLClass>();

                //Check Incoming Parameters
                if (oCommitmentRequest.objectProperties == null || (oCommitmentRequest.objectProperties.Count < 1))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, 2, null));
                    moBaton.Messages.ProcessStatus = -1;
                    // An empty property list returns null here, not an empty DataResponse.
                    return oResponse;
                }

                //Mandatory check
                for (int i = 0; i < oCommitmentRequest.objectProperties.Count; i++)
                {
                    // Names are matched case-insensitively, but only a value boxed as long is
                    // taken. An int value leaves the id at -1, and a repeated name keeps its last
                    // long value.
                    if (oCommitmentRequest.objectProperties[i].PROPERTY is string && oCommitmentRequest.objectProperties[i].PROPERTY.ToString().ToUpper().Equals("ORDER_ID"))
                    {
                        if (oCommitmentRequest.objectProperties[i].PROPERTY_VALUE is long)
                        {
                            intCompanyID = oCommitmentRequest.objectProperties[i].PROPERTY_VALUE;
                        }
                    }
                    else if (oCommitmentRequest.objectProperties[i].PROPERTY is string && oCommitmentRequest.objectProperties[i].PROPERTY.ToUpper().Equals("CATEGORY_ID") && oCommitmentRequest.objectProperties[i].PROPERTY_VALUE is long)
                    {
                        // CATEGORY_ID is optional; when it is absent, -1 is still sent as the
                        // second query parameter.
                        intOrdererId = oCommitmentRequest.objectProperties[i].PROPERTY_VALUE;
                    }
                }

                // This single check covers a missing ORDER_ID, one of the wrong type, and a zero
                // or negative one.
                if (intCompanyID < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, 2, null));
                    moBaton.Messages.ProcessStatus = -1;
                    return oResponse;
                }

                //Apply Filter conditions
                if (oCommitmentRequest.filterCriteria != null && oCommitmentRequest.filterCriteria.Count > 0)
                {
                    strFilterCond = oUtil.MakeFilterCondition(oCommitmentRequest.filterCriteria);
                    // An empty condition leaves strFilterCond empty, so the query gets no extra
                    // AND clause.
                    if (strFilterCond.Length > 0)
                        strFilterCond = " AND " + "( " + strFilterCond + " )";
                }

                // These three entries fill the template by position: order id, category id, then
                // the filter clause. Reordering them would shift the placeholders.
                Params = new List<string>();
                Params.Add(intCompanyID.ToString());
                Params.Add(intOrdererId.ToString());
                Params.Add(strFilterCond);

                collSQLClass.Add(new SQLClass
                {
                    Query = CSQLManager.GetSQL(CEnumerator.Modules.Cost, 19, Params),
                    FilterCriteria = strFilterCond,
                    TableName = "COMMITMENT_LISTS",
                });

                if (collSQLClass.Count > 0)
                {
                    // With one SQLClass in the list, GetData returns a single result named
                    // COMMITMENT_LISTS.
                    oResponse = oDB.GetData(collSQLClass);
                }
            }
            catch (Exception ex)
            {
                // A null request also lands here, because reading objectProperties throws. The
                // response is then still null.
                List<string> olstException = new List<string>();
                olstException.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, 1, olstException));
            }
            finally
            {
                //Codereview change.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ClassMethodExited);
                oDiagnostics = null;

                oDB = null;
                Params = null;
                SQLKeys = null;
                collSQLClass = null;
                oUtil = null;
            }

            return oResponse;
        }
    }
}
