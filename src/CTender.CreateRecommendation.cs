/*
 * Provides three tender-recommendation operations that share the moBaton context: listing a
 * tender's vendors, checking whether a recommendation may be created, and creating it.
 * CreateRecommendation calls ValidateCreateRecommendation first. Only when validation succeeds
 * does it queue an insert and two status updates and send them in one ExecuteSQL call. Each method
 * reports problems by adding messages to moBaton.Messages and returning null or FAILURE, and its
 * catch block turns an exception into an EXCEPTION message. Diagnostics trace entry and exit in
 * each finally block, so the exit is logged on early returns too.
 */
using System;
using System.Collections.Generic;
using System.Data;
using static Wrench_Shared.CEnumerator;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_DataContract.Tender;
using SQL = Wrench_DataContract.Utilities.SQL;
using static Wrench_Shared.CEnumerator.Tender;
using static Wrench_Shared.CEnumerator.Security;
using static Wrench_Shared.CEnumerator.DBManager;
using static Wrench_Shared.CEnumerator.time;
using System.Net.Mail;
using Microsoft.Exchange.WebServices.Data;
using System.DirectoryServices;

namespace PelvaNix
{
    public partial class CTender
    {
        /// <summary>
        /// Returns the VENDOR_DETAILS data for one tender. The id is taken from objectProperties,
        /// and filterCriteria can narrow the list. When the request, its properties or a positive
        /// id is missing, it adds a GUI_VALIDATION message, sets ProcessStatus to -1 and returns
        /// null.
        /// </summary>
        public DataResponse GetTenderVendors(DataRequest ogetTenderDetailsRequest)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            List<string> strPara = null;
            List<string> strParameters = null;
            Dictionary<string, string> dctSQl = null;
            DataResponse ogetTenderDetailsResponse = null;
            string strFilter = string.Empty;
            long iTenderid = -1;
            string strTenderId = string.Empty;
            CUtility oUtility = null;
            CTools oCTools = new CTools(ref moBaton);

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TraceInStart);
                if (ogetTenderDetailsRequest == null || ogetTenderDetailsRequest.objectProperties == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, (int)CEnumerator.Tender.Messages.GUI_VALIDATION, null, 1));
                    moBaton.Messages.ProcessStatus = -1;
                    return ogetTenderDetailsResponse;
                }

                // The name match ignores case through ToUpper. If TENDER_ID appears more than
                // once, the last long or int value wins. Values of any other type are skipped, so
                // the id stays at -1.
                for (int i = 0; i < ogetTenderDetailsRequest.objectProperties.Count; i++)
                {
                    if (ogetTenderDetailsRequest.objectProperties[i].PROPERTY is string && (ogetTenderDetailsRequest.objectProperties[i].PROPERTY.ToUpper() == "TENDER_ID"))
                    {
                        if (ogetTenderDetailsRequest.objectProperties[i].PROPERTY_VALUE is long || ogetTenderDetailsRequest.objectProperties[i].PROPERTY_VALUE is int)
                        {
                            iTenderid = ogetTenderDetailsRequest.objectProperties[i].PROPERTY_VALUE;
                        }
                    }
                }
                // Only a positive id is turned into text. An id of 0 or -1 leaves strTenderId
                // empty, which triggers the validation return below.
                if (iTenderid > 0)
                {
                    strTenderId = iTenderid.ToString();
                }

                oUtility = new CUtility(ref moBaton);
                // The filter is wrapped so it can be appended to the query's existing conditions.
                // For example, a condition "A = 1" becomes " AND ( A = 1 )". An empty result from
                // MakeFilterCondition adds nothing.
                if (ogetTenderDetailsRequest.filterCriteria != null && ogetTenderDetailsRequest.filterCriteria.Count > 0)
                {
                    strFilter = oUtility.MakeFilterCondition(ogetTenderDetailsRequest.filterCriteria);
                    if (strFilter.Length > 0)
                    {
                        strFilter = " AND " + "( " + strFilter + " )";
                    }
                }

                if (string.IsNullOrEmpty(strTenderId))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, (int)CEnumerator.Tender.Messages.GUI_VALIDATION, null, 1));
                    moBaton.Messages.ProcessStatus = -1;
                    return ogetTenderDetailsResponse;
                }

                dctSQl = new Dictionary<string, string>();
                CDBManager oDBManager = new CDBManager(ref moBaton);
                strParameters = new List<string>();
                strParameters.Add(iTenderid.ToString());
                // The query always gets exactly two parameters, the id and the filter text, with
                // an empty string when there is no filter. Its placeholders are therefore filled
                // the same way in both cases.
                if (strFilter.Length > 0)
                {
                    strParameters.Add(strFilter);
                }
                else
                {
                    strParameters.Add(string.Empty);
                }
                dctSQl.Add("VENDOR_DETAILS", CSQLManager.GetSQL(CEnumerator.Modules.BIZ, (int)CEnumerator.Tender.Queries.GET_LIST, strParameters));

                ogetTenderDetailsResponse = oDBManager.GetData(dctSQl);
                // ProcessStatus becomes 1 only after GetData returns. An exception skips this
                // line, and the response stays null.
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception e)
            {
                strPara = new List<string>();
                strPara.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, (int)CEnumerator.Tender.Messages.EXCEPTION, strPara));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TraceInEnd);
                oDiag = null;
                strPara = null;
                strParameters = null;
                dctSQl = null;
                oUtility = null;
            }
            return ogetTenderDetailsResponse;
        }

        /// <summary>
        /// Runs its checks in a fixed order: input present and valid, UPDATE access to the
        /// recommendation object for this tender, no existing recommendation, vendor marked
        /// PROCEEDED, bid opening date reached, and tender neither cancelled nor closed. The first
        /// check that fails adds its message and returns FAILURE.
        /// </summary>
        public ReturnCode ValidateCreateRecommendation(TenderRecommendation oCreateTenderRecommendation)
        {

            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CTools oCTools = new CTools(ref moBaton);
            ReturnCode iRetCode = ReturnCode.FAILURE;
            List<string> strPara = null;
            CUtility oUtility = null;
            int iprojectStatus = -1;
            int iProjectId = -1;
            List<string> strParameter = null;
            List<SQL> sSQLJob = null;
            DataSet dsProjects = null;
            Boolean bClosed = true;
            DataSet oGetIdData = null;
            int iProceedAction = -1;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TraceInStart);
                oDBManager = new CDBManager(ref moBaton);
                oUtility = new CUtility(ref moBaton);
                if (oCreateTenderRecommendation == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, (int)CEnumerator.Tender.Messages.GUI_VALIDATION, null, 1));
                    return iRetCode;
                }
                if (oUtility.ValidateInputData(oCreateTenderRecommendation) == ReturnCode.FAILURE)
                {
                    return iRetCode;
                }

                // Calling Value on an empty TENDER_ID throws. The catch block then reports an
                // exception, and the method returns FAILURE.
                iProjectId = oCreateTenderRecommendation.recommendationDetail.TENDER_ID.Value;
                CSecurity oSecurity = new CSecurity(ref moBaton);
                if (oSecurity.CheckSecurity<CEnumerator.Tender.Security>(CEnumerator.Objects.TENDER_RECOMMENDATION, iProjectId, CEnumerator.Tender.Security.UPDATE, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.GRANTED)
                {
                    return iRetCode;
                }

                oGetIdData = new DataSet();
                CSQLManager.MakeParm(ref oGetIdData, "TENDER_ID", CEnumerator.DBManager.DataTypes.INTEGER, oCreateTenderRecommendation.recommendationDetail.TENDER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.AND);
                CSQLManager.MakeParm(ref oGetIdData, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.INTEGER, oCreateTenderRecommendation.recommendationDetail.ORIGIN_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.AND);
                // Any existing TENDER_RECOMMENDATION row for the same TENDER_ID and ORIGIN_ID pair
                // blocks a second recommendation.
                if (oDBManager.GetRowCount("TENDER_RECOMMENDATION", "RECOMMENDATION_ID", oGetIdData) > 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, (int)CEnumerator.Tender.Messages.RECOMMENDATION_EXISTS, null, 1));
                    return iRetCode;
                }
                // A fresh parameter set with the same two keys is built for the vendor lookup, so
                // no columns carry over from the previous lookup.
                oGetIdData = new DataSet();
                CSQLManager.MakeParm(ref oGetIdData, "TENDER_ID", CEnumerator.DBManager.DataTypes.INTEGER, oCreateTenderRecommendation.recommendationDetail.TENDER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.AND);
                CSQLManager.MakeParm(ref oGetIdData, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.INTEGER, oCreateTenderRecommendation.recommendationDetail.ORIGIN_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.AND);
                // Reads this tender and origin's vendor status into iProceedAction. Any value
                // other than PROCEEDED stops validation with the PROCEED_VENDOR message.
                oDBManager.GetFieldValue<int>("TENDER_VENDORS", "VENDOR_STATUS", ref iProceedAction, oGetIdData);
                if (iProceedAction != (int)CEnumerator.Tender.TenderVendorStatus.PROCEEDED)
                {
                    bClosed = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, (int)CEnumerator.Tender.Messages.PROCEED_VENDOR, null, 1));
                    return iRetCode;
                }
                strParameter = new List<string>();
                strParameter.Add(iProjectId.ToString());
                sSQLJob = new List<SQL>();
                sSQLJob.Add(new SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.BIZ, (int)CEnumerator.Tender.Queries.BID_CLOSING_DATE), Parameter = strParameter });
                dsProjects = new DataSet();
                dsProjects = oDBManager.GetData(sSQLJob);
                // TENDER_STATUS is parsed only when a row came back. A value that fails to parse
                // becomes 0, because int.TryParse writes 0 on failure.
                if (dsProjects != null && dsProjects.Tables.Count > 0 && dsProjects.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(dsProjects.Tables[0].Rows[0]["TENDER_STATUS"].ToString(), out iprojectStatus);
                }
                // Both sides go through Convert.ToDateTime from strings. The current time comes
                // from GetDate with seconds accuracy. While the bid opening date is still in the
                // future, the recommendation is refused.
                if (Convert.ToDateTime(dsProjects.Tables[0].Rows[0]["BID_OPENING_DATE"].ToString()) > Convert.ToDateTime(oCTools.GetDate(CEnumerator.TimeAccuracy.SECONDS, false, CEnumerator.Utilities.CustomDateFormat.LOG)))
                {
                    bClosed = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, (int)CEnumerator.Tender.Messages.BID_CLOSING_DATE, null, 1));
                    return iRetCode;
                }

                // A cancelled or closed tender cannot receive a recommendation, even after its bid
                // opening date has passed.
                if (iprojectStatus == (int)CEnumerator.Tender.TenderStatus.TENDER_CANCELLED || iprojectStatus == (int)CEnumerator.Tender.TenderStatus.TENDER_CLOSED)
                {
                    bClosed = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, (int)CEnumerator.Tender.Messages.CLOSED, null, 1));
                    return iRetCode;
                }

                // bClosed is set to false only on paths that return at once. Reaching this line
                // with it still true therefore means every check passed.
                if (bClosed)
                {
                    iRetCode = ReturnCode.SUCCESSFUL;
                }
            }
            catch (Exception e)
            {
                strPara = new List<string>();
                strPara.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, (int)CEnumerator.Tender.Messages.EXCEPTION, strPara));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TraceInEnd);
                oDiag = null;
                strPara = null;
            }
            return iRetCode;
        }
        /// <summary>
        /// Creates a recommendation once validation passes. It takes a new RECOMMENDATION_ID and
        /// queues three statements: the TENDER_RECOMMENDATION insert, the tender status change to
        /// RECOMMENDED, and the vendor status change to TENDER_RECOMMENDED. It executes them
        /// together. If the tender has a task, it then files an APPROVED scheduled process request.
        /// </summary>
        public ReturnCode CreateRecommendation(TenderRecommendation oCreateTenderRecommendation)
        {
            ReturnCode iRetCode = ReturnCode.FAILURE;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> strPara = null;
            List<string> strparam = null;
            CTools oCTools = null;
            DataSet ds = null;
            List<string> strParameters = null;
            int iRecommendationId = -1;
            string sLogSQL = string.Empty;
            List<LogDetails> lstLogDetail = new List<LogDetails>();
            DataSet dsTaskData = null;
            int iTask = -1;
            CUtility oUtility = new CUtility(ref moBaton); try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TraceInStart);
                oDBManager = new CDBManager(ref moBaton);
                oCTools = new CTools(ref moBaton);
                if (oCreateTenderRecommendation == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, (int)CEnumerator.Tender.Messages.GUI_VALIDATION, null, 1));
                    return iRetCode;
                }

                // Validating before GetNextId means a rejected request consumes no recommendation
                // id.
                if (ValidateCreateRecommendation(oCreateTenderRecommendation) == ReturnCode.FAILURE)
                {
                    return iRetCode;
                }
                strparam = new List<string>();
                iRecommendationId = GetNextId(CEnumerator.Tender.Identifiers.TENDER_RECOMMENDATION);
                ds = new DataSet();
                CSQLManager.MakeParm(ref ds, "RECOMMENDATION_ID", CEnumerator.DBManager.DataTypes.INTEGER, iRecommendationId.ToString(), CEnumerator.DBManager.DBOperators.AND);
                // Validation has already read TENDER_ID.Value and ORIGIN_ID.Value, so both ids
                // have values here and ToString gives their numbers.
                CSQLManager.MakeParm(ref ds, "TENDER_ID", CEnumerator.DBManager.DataTypes.INTEGER, oCreateTenderRecommendation.recommendationDetail.TENDER_ID.ToString(), CEnumerator.DBManager.DBOperators.AND);
                CSQLManager.MakeParm(ref ds, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.INTEGER, oCreateTenderRecommendation.recommendationDetail.ORIGIN_ID.ToString(), CEnumerator.DBManager.DBOperators.AND);
                CSQLManager.MakeParm(ref ds, "RECOMMENDED_BY", CEnumerator.DBManager.DataTypes.INTEGER, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.AND);
                // RECOMMENDED_ON uses the same GetDate settings as the opening-date check in
                // validation.
                CSQLManager.MakeParm(ref ds, "RECOMMENDED_ON", CEnumerator.DBManager.DataTypes.DATE, oCTools.GetDate(CEnumerator.TimeAccuracy.SECONDS, false, CEnumerator.Utilities.CustomDateFormat.LOG), CEnumerator.DBManager.DBOperators.AND);

                // The insert is generated from the table name and the parameter set in ds. The
                // audit call below must run before ds is replaced at the next step, because it
                // records that same set.
                strparam.Add(CSQLManager.GetSQL(CEnumerator.Tender.Tables.TENDER_RECOMMENDATION.ToString(), ds));

                // The audit entry is keyed on the tender id and describes the queued
                // recommendation insert. It is collected in lstLogDetail.
                oCTools.AuditChange(lstLogDetail, CEnumerator.Objects.TENDER_RECOMMENDATION, oCreateTenderRecommendation.recommendationDetail.TENDER_ID.Value, -1,
                                    (int)CEnumerator.Tender.Columns.RECOMMENDATION_ID, CEnumerator.Objects.NONE, -1, -1, CEnumerator.Tender.Tables.TENDER_RECOMMENDATION.ToString(),
                                    CEnumerator.Tender.Columns.TENDER_ID.ToString(), "", ds, "");


                // GetSetStatement builds the SET clause from this single column, using the client
                // time zone. The clause and the tender id are then passed to UPDATE_TENDER_STATUS.
                ds = new DataSet();
                CSQLManager.MakeParm(ref ds, "TENDER_STATUS", CEnumerator.DBManager.DataTypes.INTEGER, ((int)CEnumerator.Tender.TenderStatus.RECOMMENDED).ToString(), CEnumerator.DBManager.DBOperators.AND);
                sLogSQL = CSQLManager.GetSetStatement((moBaton.clientTimeZone), ds);
                strParameters = new List<string>();
                strParameters.Add(sLogSQL);
                strParameters.Add(oCreateTenderRecommendation.recommendationDetail.TENDER_ID.ToString());
                strparam.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ, (int)CEnumerator.Tender.Queries.UPDATE_TENDER_STATUS, strParameters));

                // The vendor update takes the SET clause plus both the tender and origin ids as
                // parameters, in that order.
                ds = new DataSet();
                CSQLManager.MakeParm(ref ds, "VENDOR_STATUS", CEnumerator.DBManager.DataTypes.INTEGER, ((int)CEnumerator.Tender.TenderVendorStatus.TENDER_RECOMMENDED).ToString(), CEnumerator.DBManager.DBOperators.AND);
                sLogSQL = CSQLManager.GetSetStatement((moBaton.clientTimeZone), ds);
                strParameters = new List<string>();
                strParameters.Add(sLogSQL);
                strParameters.Add(oCreateTenderRecommendation.recommendationDetail.TENDER_ID.ToString());
                strParameters.Add(oCreateTenderRecommendation.recommendationDetail.ORIGIN_ID.ToString());

                strparam.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ, (int)CEnumerator.Tender.Queries.UPDATE_VENDOR_STATUS, strParameters));
                if (strparam.Count > 0)
                {
                    // If the batch fails, FAILURE is returned and the task follow-up is skipped.
                    if (oDBManager.ExecuteSQL(strparam) == ReturnCode.FAILURE)
                    {
                        return iRetCode;
                    }
                    dsTaskData = new DataSet();
                    CSQLManager.MakeParm(ref dsTaskData, "TENDER_ID", CEnumerator.DBManager.DataTypes.INTEGER, oCreateTenderRecommendation.recommendationDetail.TENDER_ID.ToString(), CEnumerator.DBManager.DBOperators.AND);
                    // Only a positive TASK_ID read from TENDER_DTL leads to the scheduled process
                    // request.
                    oDBManager.GetFieldValue<int>("TENDER_DTL", "TASK_ID", ref iTask, dsTaskData);
                    if (iTask > 0)
                    {
                        oUtility.ScheduledProcessRequest(iTask, CEnumerator.Objects.GENERIC_PROCESS, (int)CEnumerator.Utilities.ProcessStatuses.APPROVED, 0);
                    }
                    // Success is set once the batch has run. The return value of
                    // ScheduledProcessRequest does not affect the result.
                    iRetCode = ReturnCode.SUCCESSFUL;
                }
            }
            catch (Exception e)
            {
                strPara = new List<string>();
                strPara.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, (int)CEnumerator.Tender.Messages.EXCEPTION, strPara));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TraceInEnd);
                oDiag = null;
                strPara = null;
                oDBManager = null;
                strparam = null;
                oCTools = null;
            }
            return iRetCode;
        }
    }
}
