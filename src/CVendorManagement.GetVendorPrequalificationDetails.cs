/*
 * Loads a vendor prequalification's details and checks whether a prequalification may be
 * submitted. GetVendorPrequalificationDetails reads a detail id and an optional list of section
 * selectors from the request, adds an optional filter clause, queues a named query for each
 * selected section and runs the whole queue in one GetData call.
 * ValidateSubmitPrequalificationRequest runs its checks in order and stops at the first that
 * fails: null input, input validation, due date, template file assignment, and whether a template
 * was already uploaded. Both methods report through the shared moBaton message list. Only the
 * public method clears that list and sets ProcessStatus; the validator returns its outcome as a
 * ReturnCode.
 */
using Wrench_Shared;
using Wrench_Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using Wrench_MessageBank;
using Wrench_DataContract.Utilities;
using Wrench_SQLBank;
using Wrench_FileManager;
using static Wrench_Shared.CEnumerator.Utilities;
using static Wrench_Shared.CEnumerator.OperationType;
using static Wrench_Shared.CEnumerator;
using Wrench_DataContract.VendorManagement;
using static Wrench_Shared.CEnumerator.Directory;
using static Wrench_Shared.CEnumerator.NotificationClassification;
using Wrench_Radar;
using System.Security.Principal;
using Wrench_DataContract;
using static Wrench_Shared.CEnumerator.PostEntry;
using System.Xml.Serialization;
using Newtonsoft.Json;
using DataResponse = Wrench_DataContract.Utilities.DataResponse;

namespace PelvaNix
{
    public partial class CVendorManagement
    {
        //------------------------------------------------------------------------------------
        // GetVendorPrequalificationDetails
        // ---------------
        // GetVendorPrequalificationDetails to return Prequalification details based on the Prequalification detail ID 
        //------------------------------------------------------------------------------------
        public DataResponse GetVendorPrequalificationDetails(DataAuthenticationRequest oGetVendorPrequalificationDetails)
        {
            // The diagnosis opened here is closed in the finally block, so it is closed on the
            // early return as well as on an exception.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDB = null;
            List<string> sParams = null;
            List<string> sQuery = null;
            List<SQLClass> oTbleQuery = null;
            Wrench_DataContract.Utilities.DataResponse oResult = null;
            List<int> lstDefaultTables = null;
            CUtility oUtility = null;
            string sFilter = string.Empty;
            string sCreatedUser = string.Empty;
            string sType = string.Empty;
            // Holds -1 until a PREQUALIFICATION_DTL_ID property supplies a long value; the check
            // below rejects it if it is still below 1.
            long nPreQualificationId = -1;           

            try
            {
                // Clears messages first so the caller sees only what this call adds.
                moBaton.Messages.ClearAll();
                oDiag.WrenchDiagnosis(DiagnosisTrigger.BizLogicInputVariablesEntry);

                oResult = new Wrench_DataContract.Utilities.DataResponse();
                oDB = new CDBManager(ref moBaton);
                oUtility = new CUtility(ref moBaton);
                // A null request throws into the catch below, which records the message and sets
                // FAILED status; oResult already exists, so an empty response is returned.
                if (oGetVendorPrequalificationDetails == null)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Modules.VENDOR_MANAGEMENT, (int)Wrench_Shared.CEnumerator.VendorManagement.SUBMIT_PREQUALIFICATION_REQUEST_INPUT_INVALID));
                }
                // Get the Prequalification detail ID and the requested tables
                for (int i = 0; i < oGetVendorPrequalificationDetails.objectProperties.Count; i++)
                {
                    // Property names are upper-cased before comparing, so
                    // "prequalification_dtl_id" also matches. A later matching entry overwrites an
                    // earlier one.
                    if (oGetVendorPrequalificationDetails.objectProperties[i].PROPERTY != null && oGetVendorPrequalificationDetails.objectProperties[i].PROPERTY is string && string.Equals(Convert.ToString(oGetVendorPrequalificationDetails.objectProperties[i].PROPERTY).ToUpper(), "PREQUALIFICATION_DTL_ID"))
                    {
                        // Only a value whose runtime type is long is taken. Any other type leaves
                        // the id at -1, which fails the check below.
                        if (oGetVendorPrequalificationDetails.objectProperties[i].PROPERTY_VALUE is long)
                        {
                            nPreQualificationId = (long)oGetVendorPrequalificationDetails.objectProperties[i].PROPERTY_VALUE;
                        }
                    }
                    else if (oGetVendorPrequalificationDetails.objectProperties[i].PROPERTY != null && oGetVendorPrequalificationDetails.objectProperties[i].PROPERTY is string && string.Equals(Convert.ToString(oGetVendorPrequalificationDetails.objectProperties[i].PROPERTY).ToUpper(), "PREQUALIFICATION_PROPERTIES"))
                    {
                        if (oGetVendorPrequalificationDetails.objectProperties[i].PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                        {
                            // A new list is made on each match, so the last
                            // PREQUALIFICATION_PROPERTIES entry wins. The value is converted once
                            // as longs for the test and again as ints for storage.
                            lstDefaultTables = new List<int>();
                            lstDefaultTables.AddRange(oGetVendorPrequalificationDetails.objectProperties[i].PROPERTY_VALUE.ToObject<List<int>>());
                        }
                    }
                }

                // Any id below 1 returns the empty response with FAILED status before any query is
                // built.
                if (nPreQualificationId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.PREQUALIFICATION, (int)Wrench_Shared.CEnumerator.Prequalification.GET_PRE_QUALIFICATION_PREQUALIFICATION_DTL_ID_INPUT_INVALID));
                    moBaton.Messages.ProcessStatus = (int)Wrench_Shared.CEnumerator.ReturnCode.FAILED_UNSUCCESSFULL;
                    return oResult;
                }

                if (oGetVendorPrequalificationDetails.filterCriteria != null && oGetVendorPrequalificationDetails.filterCriteria.Count > 0)
                {
                    // The filter is wrapped so it can be appended to each section query; for
                    // example, "X = 1" becomes " AND ( X = 1 )". An empty result adds no clause.
                    sFilter = oUtility.MakeFilterCondition(oGetVendorPrequalificationDetails.filterCriteria);
                    if (sFilter.Length > 0)
                    {
                        sFilter = " AND " + "( " + sFilter + " )";
                    }
                }

                oTbleQuery = new List<SQLClass>();

                #region Vendor Prequalification Master
                // A null selector list means every section is queried. Otherwise a section runs
                // only if the caller's integers contain that enum member's GetHashCode. An empty
                // list selects no section.
                if (lstDefaultTables == null || lstDefaultTables.Contains(Wrench_Shared.CEnumerator.Prequalification.PREQUALIFICATION_DETAILS.GetHashCode()))
                {
                    sParams = new List<string>();
                    // Every section template takes the same two parameters in this order: the
                    // detail id, then the filter clause. The same filter therefore applies to all
                    // sections.
                    sParams.Add(Convert.ToString(nPreQualificationId));
                    sParams.Add(string.IsNullOrEmpty(sFilter) ? "" : sFilter);
                    // The enum member name becomes the result table name, which lets callers tell
                    // the sections apart in the response.
                    oTbleQuery.Add(new SQLClass()
                    {
                        Query = Wrench_SQLBank.CSQLManager.GetSQL(Modules.PREQUALIFICATION, (int)Wrench_Shared.CEnumerator.Prequalification.GET_PRE_QUALIFICATION_BY_PREQUALIFICATION_DTL_ID, sParams),
                        TableName = Wrench_Shared.CEnumerator.Prequalification.PREQUALIFICATION_DETAILS.ToString()
                    });
                }
                #endregion

                #region Vendor Prequalification Properties
                if (lstDefaultTables == null || lstDefaultTables.Contains(Wrench_Shared.CEnumerator.Prequalification.PREQUALIFICATION_PROPERTIES.GetHashCode()))
                {
                    sParams = new List<string>();
                    sParams.Add(Convert.ToString(nPreQualificationId));
                    sParams.Add(string.IsNullOrEmpty(sFilter) ? "" : sFilter);
                    oTbleQuery.Add(new SQLClass()
                    {
                        Query = Wrench_SQLBank.CSQLManager.GetSQL(Modules.PREQUALIFICATION, (int)Wrench_Shared.CEnumerator.Prequalification.GET_PRE_QUALIFICATION_PROPERTIES_BY_PREQUALIFICATION_DTL_ID, sParams),
                        TableName = Wrench_Shared.CEnumerator.Prequalification.PREQUALIFICATION_PROPERTIES.ToString()
                    });
                }
                #endregion

                #region Vendor Prequalification LOV
                if (lstDefaultTables == null || lstDefaultTables.Contains(Wrench_Shared.CEnumerator.Prequalification.PREQUALIFICATION_PROPERTIY_LOV.GetHashCode()))
                {
                    sParams = new List<string>();
                    sParams.Add(Convert.ToString(nPreQualificationId));
                    sParams.Add(string.IsNullOrEmpty(sFilter) ? "" : sFilter);
                    oTbleQuery.Add(new SQLClass()
                    {
                        Query = Wrench_SQLBank.CSQLManager.GetSQL(Modules.PREQUALIFICATION, (int)Wrench_Shared.CEnumerator.Prequalification.GET_PRE_QUALIFICATION_PROPERTIES_LOVS_BY_PREQUALIFICATION_DTL_ID, sParams),
                        TableName = Wrench_Shared.CEnumerator.Prequalification.PREQUALIFICATION_PROPERTIY_LOV.ToString()
                    });
                }
                #endregion

                #region Vendor Prequalification Attachments
                if (lstDefaultTables == null || lstDefaultTables.Contains(Wrench_Shared.CEnumerator.Prequalification.PREQUALIFICATION_ATTACHMENTS.GetHashCode()))
                {
                    sParams = new List<string>();
                    sParams.Add(Convert.ToString(nPreQualificationId));
                    sParams.Add(string.IsNullOrEmpty(sFilter) ? "" : sFilter);
                    oTbleQuery.Add(new SQLClass()
                    {
                        Query = Wrench_SQLBank.CSQLManager.GetSQL(Modules.PREQUALIFICATION, (int)Wrench_Shared.CEnumerator.Prequalification.GET_PRE_QUALIFICATION_ATTACHMENTS_BY_PREQUALIFICATION_DTL_ID, sParams),
                        TableName = Wrench_Shared.CEnumerator.Prequalification.PREQUALIFICATION_ATTACHMENTS.ToString()
                    });
                }
                #endregion

                // All queued section queries run in a single GetData call. With none queued,
                // oResult stays the empty response created earlier.
                if (oTbleQuery.Count > 0)
                {
                    oResult = oDB.GetData(oTbleQuery, false);
                }

                // Status is set to successful even when no sections were selected and the response
                // holds no tables.
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Successfull;
            }
            catch (Exception ex)
            {
                List<String> sListMsgParams = new List<string>();
                sListMsgParams.Add(ex.Message);
                // The exception text is passed as the message parameter.
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.VENDOR_MANAGEMENT, (int)ReturnCode.FailedUnsuccessfull, sListMsgParams));
                moBaton.Messages.ProcessStatus = (int)Wrench_Shared.CEnumerator.ReturnCode.FAILED_UNSUCCESSFULL;

            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.BizLogicOutputVariablesExit);
                oDiag = null;
                oDB = null;
                sParams = null;
                sQuery = null;
                oTbleQuery = null;
                oUtility = null;
                lstDefaultTables = null;
            }
            return oResult;
        }
        #region private
        //------------------------------------------------------------------------------------
        // ValidateSubmitPrequalificationRequest
        // ---------------
        // Validate the prequalification request object for null values and data issues
        // Submission due date check
        // Prequalification template file check
        // Template already uploaded check
        //------------------------------------------------------------------------------------
        private Wrench_Shared.CEnumerator.ReturnCode ValidateSubmitPrequalificationRequest(VendorPrequalificationDetail oVendorPrequalification)
        {
            // Starts as failure and becomes Successful only after every check passes.
            CEnumerator.ReturnCode nSubmitPrequalificationStatus = ReturnCode.FAILED_UNSUCCESSFULL;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDB = null;
            List<string> sListMsgParams = null;
            CUtility oUtil = null;
            DateTime dDueDate = DateTime.MinValue;
            CTools oTools = null;
            List<string> sQuery = null;
            DataSet oDbSet = null;
            List<string> sParams = null;
            int nFileID = -1;
            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.BizLogicInputVariablesEntry);

                oDB = new CDBManager(ref moBaton);
                oUtil = new CUtility(ref moBaton);
                oTools = new CTools(ref moBaton);

                // A null detail adds a message and returns failure without throwing.
                if (oVendorPrequalification == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PREQUALIFICATION, (int)Wrench_Shared.CEnumerator.Prequalification.GET_PRE_QUALIFICATION_PREQUALIFICATION_DTL_ID_INPUT_INVALID));
                    return nSubmitPrequalificationStatus;
                }

                // A missing OPERATION_ID is set to 4 on the caller's own object before validation
                // runs.
                if (!oVendorPrequalification.OPERATION_ID.HasValue)
                {
                    oVendorPrequalification.OPERATION_ID = 4;
                }

                if (oUtil.ValidateInputData(oVendorPrequalification) == ReturnCode.FAILED_UNSUCCESSFULL)
                {
                    return nSubmitPrequalificationStatus;
                }

                //check due date has expired...
                sQuery = new List<string>();
                sParams = new List<string>();
                oDbSet = new DataSet();
                // The same template as the public method's details section is used. The empty
                // second parameter fills its filter slot.
                sQuery.Add(oVendorPrequalification.PREQUALIFICATION_DTL_ID.ToString());
                sQuery.Add("");
                // The query is narrowed to the three columns read below.
                sParams.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.PREQUALIFICATION, (int)Wrench_Shared.CEnumerator.Prequalification.GET_PRE_QUALIFICATION_BY_PREQUALIFICATION_DTL_ID, sQuery), "TEMPLATE_FILE_ID,PREQUALIFICATION_ID,SUBMISSION_DUE_DATE"));
                oDbSet = oDB.GetData(sParams, false);
                // If no row exists for the detail id, the method stops with BID_NOT_AVAILABLE.
                if (oDbSet == null || oDbSet.Tables.Count < 1 || oDbSet.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PREQUALIFICATION, (int)Wrench_Shared.CEnumerator.Prequalification.BID_NOT_AVAILABLE));
                    return nSubmitPrequalificationStatus;
                }

                // If the value cannot be parsed, for example when it is empty, dDueDate becomes
                // DateTime.MinValue. That date is earlier than now, so the detail is treated as
                // overdue.
                DateTime.TryParse(oDbSet.Tables[0].Rows[0]["SUBMISSION_DUE_DATE"].ToString(), out dDueDate);
                // The comparison uses local time. A due date of yesterday gives a negative result
                // and the overdue message.
                if (DateTime.Compare(dDueDate, DateTime.Now) < 0)
                {
                    sListMsgParams = new List<string>();
                    // The formatted due date is passed as the message parameter.
                    sListMsgParams.Add(oTools.FormatDate(dDueDate.ToString(), CEnumerator.Utilities.CustomDateFormat.MMMM_ddSpace_yyyy));
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PREQUALIFICATION, (int)Wrench_Shared.CEnumerator.Prequalification.BID_OVERDUE, sListMsgParams));
                    return nSubmitPrequalificationStatus;
                }

                //check if Project Template file id is provided.....
                int.TryParse(oDbSet.Tables[0].Rows[0]["TEMPLATE_FILE_ID"].ToString(), out nFileID);
                // An unparsable or empty TEMPLATE_FILE_ID leaves 0, which counts as unassigned.
                if (nFileID <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PREQUALIFICATION, (int)Wrench_Shared.CEnumerator.Prequalification.PREQUALIFICATION_TEMPLATE_ID_NOT_ASSIGNED));
                    return nSubmitPrequalificationStatus;
                }

                ////check if the template is already uploaded
                sQuery = new List<string>();
                sParams = new List<string>();
                oDbSet = new DataSet();
                // This template takes only the detail id, with no filter slot.
                sQuery.Add(oVendorPrequalification.PREQUALIFICATION_DTL_ID.ToString());
                sParams.Add(CSQLManager.GetSQL(Modules.PREQUALIFICATION, (int)Wrench_Shared.CEnumerator.Prequalification.GET_TEMPLATE_COUNT_FOR_PREQUALIFICATION, sQuery));
                oDbSet = oDB.GetData(sParams, false);
                // Only a non-blank CNT greater than 0 blocks submission. No table, no row or a
                // blank CNT is treated as not yet uploaded.
                if (oDbSet != null && oDbSet.Tables.Count > 0 && oDbSet.Tables[0].Rows.Count > 0 &&
                    oDbSet.Tables[0].Rows[0]["CNT"] != null && oDbSet.Tables[0].Rows[0]["CNT"].ToString().Trim().Length > 0 &&
                    Convert.ToInt32(oDbSet.Tables[0].Rows[0]["CNT"].ToString()) > 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PREQUALIFICATION, (int)Wrench_Shared.CEnumerator.Prequalification.PREQUALIFICATION_TEMPLATE_ALREADY_UPLOADED));
                    return nSubmitPrequalificationStatus;
                }

                nSubmitPrequalificationStatus = ReturnCode.Successfull;
            }
            catch (Exception ex)
            {
                sListMsgParams = new List<string>();
                sListMsgParams.Add(ex.Message);
                // Exceptions are reported under the BIDS module. The result stays failure, and
                // ProcessStatus is left unchanged.
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BIDS, (int)ReturnCode.FailedUnsuccessfull, sListMsgParams));

            }
            finally
            {
                // Closes the diagnosis on every exit path, including each early return.
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.BizLogicOutputVariablesExit);
                oDiag = null;
                oDB = null;
                sListMsgParams = null;
                oUtil = null;
                oTools = null;
            }
            // The result is Successful only if the final assignment in the try block was reached.
            return nSubmitPrequalificationStatus;
        }
        #endregion
    }
}
