/*
 * Serves two operations on the shared moBaton context: reading the object links of a template, and
 * queuing scheduled process requests. GetTemplateObjectLinks parses the request properties and
 * looks up the template's category, which decides the security check. It then builds an extra
 * WHERE fragment and runs a named query. ScheduledProcessRequest either expands an Execute request
 * into one recursive call per task or inserts a single request row. Every row queued through the
 * same baton is grouped under the batch id kept in moBaton.ScheduledBatchIds, and exceptions
 * caught in either method are reported through moBaton.Messages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CUtility
    {
        /// <summary>
        /// Returns the rows of the TEMPLATE_OBJECT_LINKS query for one template, or the empty
        /// DataResponse created below when the category lookup fails or security denies access; the
        /// denial path adds no message.
        /// </summary>
        public DataResponse GetTemplateObjectLinks(DataRequest oDataRequest)
        {
            CDiagnostics oDiagnostics = null;
            CDBManager oDBManager = null;
            CUtility oUtility = null;
            DataResponse oDataResponse = new DataResponse();
            DataSet oDataSet = null;
            List<string> sParameters = null;
            List<string> oErrorMsgList = null;
            List<int> oValidObjects = null;
            Dictionary<string, string> oNamedSql = null;
            // -1 stays in place when no usable TEMPLATE_ID property arrives, and is then used as
            // the key for the category lookup.
            int iTemplateCategoryId = -1;
            int iTemplateId = -1;
            string sFilterQuery = string.Empty;

            try
            {
                oDiagnostics = new CDiagnostics(ref moBaton);
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oDBManager = new CDBManager(ref moBaton);

                // Property names are matched case-insensitively through ToUpper; when a name
                // repeats, the later entry overwrites the value taken from the earlier one.
                if (oDataRequest.objectProperties != null && oDataRequest.objectProperties.Count > 0)
                {
                    for (int i = 0; i < oDataRequest.objectProperties.Count; i++)
                    {
                        if (oDataRequest.objectProperties[i].PROPERTY is string)
                            if (((string)oDataRequest.objectProperties[i].PROPERTY).ToUpper() == "TEMPLATE_ID"
                                && Convert.ToString(oDataRequest.objectProperties[i].PROPERTY_VALUE).Length > 0)
                            {
                                // An empty value is skipped and keeps the previous id; a
                                // non-numeric string makes Convert.ToInt32 throw, which ends in
                                // the catch block below.
                                iTemplateId = Convert.ToInt32(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                            }

                        if (oDataRequest.objectProperties[i].PROPERTY is string)
                            if (((string)oDataRequest.objectProperties[i].PROPERTY).ToUpper() == "OBJECT_TYPE")
                            {
                                // OBJECT_TYPE accepts a single number, a List<int>, or a value
                                // that ToObject can turn into a list; each branch replaces any
                                // earlier list rather than merging into it.
                                if (oDataRequest.objectProperties[i].PROPERTY_VALUE is long || oDataRequest.objectProperties[i].PROPERTY_VALUE is int)
                                {
                                    oValidObjects = new List<int>();
                                    oValidObjects.Add((int)oDataRequest.objectProperties[i].PROPERTY_VALUE);
                                }
                                else if (oDataRequest.objectProperties[i].PROPERTY_VALUE is List<int>)
                                {
                                    oValidObjects = new List<int>();
                                    oValidObjects = (List<int>)oDataRequest.objectProperties[i].PROPERTY_VALUE;
                                }
                                else if (oDataRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                                {
                                    oValidObjects = new List<int>();
                                    oValidObjects.AddRange(oDataRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<int>>());
                                }
                            }
                    }
                }


                oDataSet = new DataSet();
                CSQLManager.MakeParm(ref oDataSet, "TEMPLATE_ID", CEnumerator.DBManager.DataTypes.NUMBER, iTemplateId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                // Reads TEMPLATE_HEADER.TEMPLATE_CATEGORY_ID for the template; any code other than
                // Success stops with message 413 and the empty response.
                if (oDBManager.GetFieldValue<int>("TEMPLATE_HEADER", "TEMPLATE_CATEGORY_ID", ref iTemplateCategoryId, oDataSet) != CEnumerator.ReturnCode.Success)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BUSINESS_TEMPLATES, 413), "");
                    return oDataResponse;
                }

                // Payroll-process templates are checked against security entry 116, with the login
                // ADMIN exempt in any letter case; every other category is checked against entry
                // 43 with no exemption.
                if (iTemplateCategoryId == (int)CEnumerator.Templates.PayrollProcess)
                {
                    if (moBaton.msLoginName.ToUpper() != "ADMIN")
                        if (new CSecurity(ref moBaton).CheckSecurity(CEnumerator.Objects.SETUP, 116, CEnumerator.Masters.Security.Manage, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allowed)
                            return oDataResponse;
                }
                else
                {
                    if (new CSecurity(ref moBaton).CheckSecurity(CEnumerator.Objects.SETUP, 43, CEnumerator.Masters.Security.Manage, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allowed)
                        return oDataResponse;
                }

                oUtility = new CUtility(ref moBaton);
                // The filter text is wrapped in parentheses so an OR inside it cannot escape the
                // AND that joins it to the base query; for a condition A = 1 the fragment becomes
                // " AND ( A = 1 )".
                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    sFilterQuery = oUtility.MakeFilterCondition(oDataRequest.filterCriteria);
                    if (sFilterQuery.Length > 0) sFilterQuery = " AND " + "( " + sFilterQuery + " )";
                }

                // Object types are appended after the user filter, so criteria A = 1 with types 3
                // and 5 give " AND ( A = 1 ) AND OBJECT_TYPE IN(3,5)"; with no criteria only the
                // IN part remains.
                if (oValidObjects != null && oValidObjects.Count > 0)
                {
                    sFilterQuery += " AND OBJECT_TYPE IN(" + String.Join(",", oValidObjects.ToArray()) + ")";
                }

                // Statement 315 takes the template id and the assembled fragment as its positional
                // parameters, in this order.
                oNamedSql = new Dictionary<string, string>();
                sParameters = new List<string>();
                sParameters.Add(iTemplateId.ToString());
                sParameters.Add(sFilterQuery);
                oNamedSql.Add("TEMPLATE_OBJECT_LINKS", CSQLManager.GetSQL(CEnumerator.Modules.BUSINESS_TEMPLATES, 315, sParameters));

                oDataResponse = oDBManager.GetData(oNamedSql, false);
                // ProcessStatus is set only when the query call returns without throwing; the
                // early returns above leave it as it was.
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception ex)
            {
                // The exception text becomes the argument of message 1, and the method then
                // returns whatever oDataResponse held, normally the empty instance from the start.
                oErrorMsgList = new List<string>();
                oErrorMsgList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BUSINESS_TEMPLATES, 1, oErrorMsgList), "");
            }
            finally
            {
                // Also runs for the returns inside try, so every entry diagnosis gets a matching
                // exit.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                sParameters = null;
                oErrorMsgList = null;
                oUtility = null;
            }
            return oDataResponse;
        }

        /// <summary>
        /// Returns Success or Failure; a non-process object with the Execute operation is expanded
        /// into one request per task, and any other call queues a single row in
        /// SCHEDULED_PROCESS_LIST.
        /// </summary>
        public CEnumerator.ReturnCode ScheduledProcessRequest(int iObjectId, CEnumerator.Objects eObjectType, int iOperationId, int iParentProcessId = 0)
        {
            CDiagnostics oDiagnostics = null;
            CDBManager oDBManager = null;
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            DataSet oDataSet = null;
            List<string> oErrorMsgList = null;
            List<string> sParameters = null;
            List<SQL> oSQLHolder = null;
            string sSQL = string.Empty;
            DataSet p_oBatchDataSet = new DataSet();
            CTools oTools = new CTools(ref moBaton);

            int nNextId = -1;
            int tempBatchID = 0;
            try
            {
                oDiagnostics = new CDiagnostics(ref moBaton);
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                // Ids below 1 are rejected with message 2 before any database access.
                if (iObjectId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ONBOARDING_SPR, 2));
                    return eReturnCode;
                }

                oDBManager = new CDBManager(ref moBaton);

                // Statement 79, cut down to its TASK_ID column, lists the tasks for this object id
                // and type; each task is queued by a recursive call as a PROCESS, so the recursion
                // never re-enters this branch.
                if (eObjectType != CEnumerator.Objects.PROCESS && iOperationId == (int)CEnumerator.OperationType.Execute)
                {
                    oSQLHolder = new List<SQL>();
                    sParameters = new List<string>();
                    sParameters.Add(iObjectId.ToString());
                    sParameters.Add(((int)eObjectType).ToString());
                    sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.ONBOARDING_SPR, 79), "TASK_ID");
                    oSQLHolder.Add(new SQL() { Query = sSQL, Parameter = sParameters });
                    oDataSet = oDBManager.GetData(oSQLHolder, false);

                    // A result without tables fails with message 515, while a table with zero rows
                    // skips the loop and returns Success with nothing queued.
                    if (oDataSet == null || oDataSet.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ONBOARDING_SPR, 515));
                        return eReturnCode;
                    }

                    // The first task that fails stops the loop with Failure; rows already queued
                    // for earlier tasks are not removed by this method.
                    for (int iRow = 0; iRow < oDataSet.Tables[0].Rows.Count; iRow++)
                        if (ScheduledProcessRequest(int.Parse(oDataSet.Tables[0].Rows[iRow]["TASK_ID"].ToString()), CEnumerator.Objects.PROCESS, iOperationId, iParentProcessId) != CEnumerator.ReturnCode.Success)
                            return eReturnCode;
                    eReturnCode = CEnumerator.ReturnCode.Success;
                    return eReturnCode;
                }

                // A fresh id is drawn for every queued row and becomes its BACKGROUND_PROCESS_ID,
                // whether or not it also opens a batch.
                nNextId = GetNextId(CEnumerator.Utilities.Identifiers.PROCESS_BATCH, 1);

                // The first request through this baton opens the batch with its own id; later
                // requests, the recursive task requests included, reuse the last recorded batch
                // id. For example, ids 100 then 101 both get batch 100.
                if (moBaton.ScheduledBatchIds.Count == 0)
                {
                    moBaton.ScheduledBatchIds.Add(nNextId);
                    tempBatchID = nNextId;
                }
                else
                {
                    tempBatchID = moBaton.ScheduledBatchIds[moBaton.ScheduledBatchIds.Count - 1];
                }
                // GetSQL builds the SCHEDULED_PROCESS_LIST statement from these parameters; a new
                // row starts with STATUS 0 and the date from CTools.GetDate.
                CSQLManager.MakeParm(ref p_oBatchDataSet, "BACKGROUND_PROCESS_ID", CEnumerator.DBManager.DataTypes.NUMBER, nNextId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref p_oBatchDataSet, "OBJECT_ID", CEnumerator.DBManager.DataTypes.NUMBER, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref p_oBatchDataSet, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.NUMBER, ((int)eObjectType).ToString(), CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref p_oBatchDataSet, "OPERATION_ID", CEnumerator.DBManager.DataTypes.NUMBER, iOperationId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref p_oBatchDataSet, "PARENT_PROCESS_ID", CEnumerator.DBManager.DataTypes.NUMBER, iParentProcessId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref p_oBatchDataSet, "BATCH_PROCESS_ID", CEnumerator.DBManager.DataTypes.NUMBER, tempBatchID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref p_oBatchDataSet, "REQUEST_DATE", CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(), CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref p_oBatchDataSet, "STATUS", CEnumerator.DBManager.DataTypes.NUMBER, "0", CEnumerator.DBManager.DBOperators.Equals);
                sSQL = CSQLManager.GetSQL("SCHEDULED_PROCESS_LIST", p_oBatchDataSet);

                // A failed SQLOutOfTrans adds message 26 and returns Failure, and the id drawn
                // above is left unused.
                if (oDBManager.SQLOutOfTrans(sSQL) != CEnumerator.ReturnCode.Success)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ONBOARDING_BATCH, 26));
                    return eReturnCode;
                }

                eReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                oErrorMsgList = new List<string>();
                oErrorMsgList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ONBOARDING_SPR, 1, oErrorMsgList));
            }
            finally
            {
                // Runs on the early returns too, pairing each entry diagnosis with an exit.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                sParameters = null;
                oErrorMsgList = null;
                oSQLHolder = null;
            }
            return eReturnCode;
        }
    }
}
