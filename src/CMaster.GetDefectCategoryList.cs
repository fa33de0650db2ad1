/*
 * Reads defect category data for a request. One method returns the details of a single category by
 * its id. The other lists the categories of one defect type, optionally narrowed by the caller's
 * filter criteria. Both scan the request's property list for their key and reject a missing or
 * invalid key by adding a message to moBaton and setting ProcessStatus to -1. Otherwise they build
 * one numbered query through CSQLManager and run it with CDBManager.GetData. Exceptions are caught
 * and turned into exception-handler messages, and the diagnostics END trigger fires in finally on
 * every path.
 */
using Microsoft.CSharp.RuntimeBinder;
using System;
using System.Collections.Generic;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CMaster
    {
        /// <summary>
        /// Returns the DEFECT_CATEGORY_DETAILS result for the category whose id is sent as
        /// DEFECT_CATEGORY_ID. On any failure it returns an empty DataResponse with ProcessStatus
        /// at -1 and the reason in moBaton.Messages.
        /// </summary>
        public DataResponse GetDefectCategoryDetails(DataRequest oGetDefectCategoryDetails)
        {
            // Required objects
            CDiagnostics oApplicationDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDatabaseManager = null;
            DataResponse oDataResponse = null;
            List<string> lstParams = null;
            long iDefectCategoryID = -1;
            List<string> queryParams = null;
            List<SQLClass> sqlClass = null;
            
            try
            {
                // Wrench Diagnostics
                oApplicationDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.PROCESS);

                // Required objects
                oDataResponse = new DataResponse();

                // Create DB Manager object, passing parameter for Baton
                oDatabaseManager = new CDBManager(ref moBaton);

                /*
                 * Perform the operation
                 */

                // Check required object
                if (oGetDefectCategoryDetails == null)
                {
                    // A null request throws here. The catch below turns it into an
                    // exception-handler message, and the method returns the empty response created
                    // above.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BUSINESSLOGIC_MASTER, 2));
                }

                // Every property is scanned without breaking, so if DEFECT_CATEGORY_ID appears
                // more than once the last matching entry wins. A null objectProperties raises an
                // exception that the catch handles.
                for (int iIndex = 0; iIndex < oGetDefectCategoryDetails.objectProperties.Count; ++iIndex)
                {
                    // The name is matched case-insensitively, but the value is taken only when it
                    // is boxed as a long. An int or a numeric string is ignored, which leaves the
                    // id at -1.
                    if (oGetDefectCategoryDetails.objectProperties[iIndex].PROPERTY is string && oGetDefectCategoryDetails.objectProperties[iIndex].PROPERTY.ToUpper().Equals("DEFECT_CATEGORY_ID") && oGetDefectCategoryDetails.objectProperties[iIndex].PROPERTY_VALUE is long)
                    {
                        iDefectCategoryID = oGetDefectCategoryDetails.objectProperties[iIndex].PROPERTY_VALUE;
                    }
                }

                // Ids below 1 are rejected with status -1, including the -1 left when no property
                // matched. The finally block still runs before the return.
                if (iDefectCategoryID < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BUSINESSLOGIC_MASTER, 2), "", -1, -1, "", 1);
                    moBaton.Messages.ProcessStatus = -1;
                    return oDataResponse;
                }

                queryParams = new List<string>();

                // The id is the only parameter of query 231.
                queryParams.Add(iDefectCategoryID.ToString());

                sqlClass = new List<SQLClass>();

                sqlClass.Add(new SQLClass()
                {
                    Query = CSQLManager.GetSQL(CEnumerator.Modules.BUSINESSLOGIC_MASTER, 231, queryParams),
                    TableName = "DEFECT_CATEGORY_DETAILS"
                });

                if (sqlClass.Count > 0)
                {
                    oDataResponse = oDatabaseManager.GetData(sqlClass, false);
                }

                // Set process status
                moBaton.Messages.ProcessStatus = 1;
                // Reached only on success. The return after the finally block is used only when
                // the catch ran.
                return oDataResponse;

                /*
                 * Error handling
                 */
            }
            catch (Exception ex)
            {
                lstParams = new List<string>();
                lstParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.EXCEPTION_HANDLER, 1, lstParams), "", -1, -1, "", 1);
                moBaton.Messages.ProcessStatus = -1;
            }
            finally
            {
                // Wrench Diagnostics
                oApplicationDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);

                /*
                 * Clear/nullify ref objects
                 */
                oApplicationDiagnostics = null;
                oDatabaseManager = null;
                lstParams = null;
                queryParams = null;
                sqlClass = null;
            }

            return oDataResponse;
        }

        /// <summary>
        /// Lists the categories of the DEFECT_TYPE given in the request, narrowed by the request's
        /// filterCriteria when present, under the table name DEFECT_CATEGORY_LIST.
        /// </summary>
        public DataResponse GetDefectCategoryList(DataRequest oGetDefectCategoryDetails)
        {
            // Required objects
            CDiagnostics oApplicationDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDatabaseManager = null;
            DataResponse oDataResponse = null;
            List<string> lstParams = null;
            int iDefectType = -1;
            string filterCondition = string.Empty;
            List<SQLClass> sqlClass = null;
            CUtility oUtility = null;

            try
            {
                // Wrench Diagnostics
                oApplicationDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.PROCESS);

                // Create DB Manager object, passing parameter for Baton
                oDatabaseManager = new CDBManager(ref moBaton);
                sqlClass = new List<SQLClass>();
                oDataResponse = new DataResponse();
                oUtility = new CUtility(ref moBaton);

                /*
                 * Perform the operation
                 */

                // Check required object
                if (oGetDefectCategoryDetails == null)
                {
                    // Unlike the details method, a null request is reported directly with status
                    // -1 instead of being thrown.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BUSINESSLOGIC_MASTER, 2), "", -1, -1, "", 1);
                    moBaton.Messages.ProcessStatus = -1;
                    return oDataResponse;
                }

                for (int iIndex = 0; iIndex < oGetDefectCategoryDetails.objectProperties.Count; ++iIndex)
                {
                    // Any non-empty value is accepted here and converted with Convert.ToInt32. A
                    // non-numeric value throws FormatException, which ends in the catch. The last
                    // matching entry wins.
                    if (oGetDefectCategoryDetails.objectProperties[iIndex].PROPERTY is string && oGetDefectCategoryDetails.objectProperties[iIndex].PROPERTY.ToUpper().Equals("DEFECT_TYPE") && oGetDefectCategoryDetails.objectProperties[iIndex].PROPERTY_VALUE != null && oGetDefectCategoryDetails.objectProperties[iIndex].PROPERTY_VALUE.ToString().Length > 0)
                    {
                        iDefectType = Convert.ToInt32(oGetDefectCategoryDetails.objectProperties[iIndex].PROPERTY_VALUE);
                    }
                }

                if (oGetDefectCategoryDetails.filterCriteria != null && oGetDefectCategoryDetails.filterCriteria.Count > 0)
                {
                    filterCondition = oUtility.MakeFilterCondition(oGetDefectCategoryDetails.filterCriteria);
                    if (filterCondition.Length > 0)
                    {
                        // The condition is wrapped so it joins the query as one ANDed group. For
                        // example, a condition "A = 1 OR B = 2" becomes " AND ( A = 1 OR B = 2 )".
                        filterCondition = " AND " + "( " + filterCondition + " )";
                    }
                }

                // Only values that are members of DefectType reach the query. A missing
                // DEFECT_TYPE leaves -1, which passes only if -1 is itself a member.
                if (!Enum.IsDefined(typeof(CEnumerator.DefectManagement.DefectType), iDefectType))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BUSINESSLOGIC_MASTER, 2), "", -1, -1, "", 1);
                    moBaton.Messages.ProcessStatus = -1;
                    return oDataResponse;
                }

                lstParams = new List<string>();
                lstParams.Add(iDefectType.ToString());
                // Query 230 takes the defect type first and the wrapped filter second, or an empty
                // string when there is no filter. The same filter text is also stored in
                // FilterCriteria.
                lstParams.Add(string.IsNullOrEmpty(filterCondition) ? "" : filterCondition);

                sqlClass.Add(new SQLClass()
                {
                    Query = CSQLManager.GetSQL(CEnumerator.Modules.BUSINESSLOGIC_MASTER, 230, lstParams),
                    FilterCriteria = filterCondition,
                    TableName = "DEFECT_CATEGORY_LIST"
                });

                if (sqlClass.Count > 0)
                {
                    oDataResponse = oDatabaseManager.GetData(sqlClass, false);
                }

                // Set process status
                moBaton.Messages.ProcessStatus = 1;
                return oDataResponse;

                /*
                 * Error handling
                 */
            }
            catch (Exception ex)
            {
                // lstParams is replaced so that the exception text is the only parameter of the
                // exception-handler message.
                lstParams = new List<string>();
                lstParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.EXCEPTION_HANDLER, 1, lstParams), "", -1, -1, "", 1);
                moBaton.Messages.ProcessStatus = -1;
            }
            finally
            {
                // Wrench Diagnostics
                oApplicationDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);

                /*
                 * Clear/nullify ref objects
                 */
                oApplicationDiagnostics = null;
                oDatabaseManager = null;
                lstParams = null;
                sqlClass = null;
                oUtility = null;
            }

            return oDataResponse;
        }
    }
}
