/*
 * Reads an object ID or ID list, an object type, an optional section selector and optional filter
 * criteria from a request. From these it builds up to two checklist-assignment queries, one for
 * header rows and one for detail rows, and runs them together in one database call. The outcome is
 * reported through the shared moBaton: messages are added there and ProcessStatus is set to
 * SUCCESS or FAIL. The method returns null when the input is invalid, and also when an exception
 * is thrown before the query results arrive.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CChecklist
    {
        #region GetAssignedChecklists

        public DataResponse GetAssignedChecklists(DataRequest oCheckListAssignDetailsRequest)
        {
            #region local variables
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            List<string> loSqlInjectionCheck = null;
            List<string> loSqlArguments = null;
            Dictionary<string, string> loSQL = null;
            DataResponse loResponse = null;


            string sObjects = string.Empty;
            string sWhereCondition = string.Empty;
            long nId = -1;
            long nType = -1;

            List<long> loTypeList = null;

            CUtility loUtility = null;
            List<int> loModuleList = new List<int>();
            bool bIsAssignedChecklistRequest = false;

            #endregion

            #region try

            try
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);

                if ((oCheckListAssignDetailsRequest == null) ||
                    (oCheckListAssignDetailsRequest.objectProperties == null))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST,
                                                                  (int)CEnumerator.MessageID.INVALID_INPUT, null));
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.FAIL;
                    return loResponse;
                }

                #region get input values

                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);

                for (int nElements = 0; nElements < oCheckListAssignDetailsRequest.objectProperties.Count; nElements++)
                {
                    // OBJECT_ID may be a single long or a list of IDs. A long sets nId. Any other
                    // value is converted to List<long>, which replaces any earlier list. For
                    // example, a value of [4,9] fills loTypeList with 4 and 9.
                    if (oCheckListAssignDetailsRequest.objectProperties[nElements].PROPERTY is string
                         && ((string)oCheckListAssignDetailsRequest.objectProperties[nElements].PROPERTY).ToUpper() == "OBJECT_ID")
                    {
                        if (oCheckListAssignDetailsRequest.objectProperties[nElements].PROPERTY_VALUE is long)
                        {
                            nId = (long)oCheckListAssignDetailsRequest.objectProperties[nElements].PROPERTY_VALUE;
                        }
                        else if (oCheckListAssignDetailsRequest.objectProperties[nElements].PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                        {
                            loTypeList = new List<long>();
                            loTypeList.AddRange(oCheckListAssignDetailsRequest.objectProperties[nElements].PROPERTY_VALUE.ToObject<List<long>>());
                        }
                    }
                    // OBJECT_TYPE is only taken when its value is a long. Otherwise nType stays -1
                    // and the request fails the check further down.
                    if (oCheckListAssignDetailsRequest.objectProperties[nElements].PROPERTY is string
                        && ((string)oCheckListAssignDetailsRequest.objectProperties[nElements].PROPERTY).ToUpper() == "OBJECT_TYPE"
                        && oCheckListAssignDetailsRequest.objectProperties[nElements].PROPERTY_VALUE is long)
                    {
                        nType = (long)oCheckListAssignDetailsRequest.objectProperties[nElements].PROPERTY_VALUE;
                    }
                    // ASSIGNED_CHECKLIST_PROPERTIES selects the sections to return: 0 is the
                    // header and 1 is the details. The value is tested as a list of long but
                    // stored as a list of int. A later occurrence replaces an earlier one.
                    if (oCheckListAssignDetailsRequest.objectProperties[nElements].PROPERTY is string
                        && ((string)oCheckListAssignDetailsRequest.objectProperties[nElements].PROPERTY).ToUpper() == "ASSIGNED_CHECKLIST_PROPERTIES")
                    {
                        if (oCheckListAssignDetailsRequest.objectProperties[nElements].PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                        {
                            loModuleList = new List<int>();
                            loModuleList.AddRange(oCheckListAssignDetailsRequest.objectProperties[nElements].PROPERTY_VALUE.ToObject<List<int>>());
                        }
                    }
                }

                // A positive single ID wins over a list. Otherwise the list is joined, so [4,9]
                // becomes "4,9". A zero or negative single ID therefore falls back to the list
                // when one was given.
                if (nId > 0)
                {
                    sObjects = nId.ToString();
                }
                else if ((loTypeList != null) && (loTypeList.Count > 0))
                {
                    sObjects = string.Join(",", loTypeList);
                }

                #endregion

                loUtility = new CUtility(ref moBaton);


                // The filter text is wrapped as " AND ( ... )" so it can be appended to the
                // query's existing condition. With no criteria, sWhereCondition stays empty.
                if (oCheckListAssignDetailsRequest.filterCriteria != null &&
                    oCheckListAssignDetailsRequest.filterCriteria.Count > 0)
                {
                    sWhereCondition = loUtility.MakeFilterCondition(oCheckListAssignDetailsRequest.filterCriteria);

                    if (sWhereCondition.Length > 0)
                        sWhereCondition = " AND " + "( " + sWhereCondition + " )";
                }

                // This check runs after the filter is built. Having no usable object IDs, or
                // having no OBJECT_TYPE given as a long, fails the request under the
                // CHECKLISTASSIGN module message.
                if ((string.IsNullOrEmpty(sObjects)) || (nType < 0))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLISTASSIGN,
                                                                  (int)CEnumerator.MessageID.INVALID_INPUT, null));
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.FAIL;
                    return loResponse;
                }



                // An empty section list means both sections are returned.
                if (loModuleList.Count < 1)
                    bIsAssignedChecklistRequest = true;

                loSQL = new Dictionary<string, string>();
                CDBManager loDBManager = new CDBManager(ref moBaton);



                // Both queries take the same three arguments: the object IDs, the type, and the
                // filter clause. When there is no filter, an empty string is passed so the
                // argument positions stay fixed. Each dictionary key is added at most once per
                // call, so Add cannot meet a duplicate key.
                if (loModuleList.Contains(0) || bIsAssignedChecklistRequest)
                {
                    loSqlArguments = new List<string>();
                    loSqlArguments.Add(sObjects);
                    loSqlArguments.Add(nType.ToString());
                    if (sWhereCondition.Length > 0)
                    {
                        loSqlArguments.Add(sWhereCondition);
                    }
                    else
                    {
                        loSqlArguments.Add(string.Empty);
                    }
                    loSQL.Add("ASSIGN_HEADER", CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST,
                                                (int)CSQLBank.FN_CHECKLIST_ASSIGN.GET_CHECKLIST_ASSIGN_HEADER_DETAILS,
                                                loSqlArguments));
                }

                if (loModuleList.Contains(1) || bIsAssignedChecklistRequest)
                {
                    loSqlArguments = new List<string>();
                    loSqlArguments.Add(sObjects);
                    loSqlArguments.Add(nType.ToString());
                    if (sWhereCondition.Length > 0)
                    {
                        loSqlArguments.Add(sWhereCondition);
                    }
                    else
                    {
                        loSqlArguments.Add(string.Empty);
                    }
                    loSQL.Add("ASSIGN_DETAILS", CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST,
                                                (int)CSQLBank.FN_CHECKLIST_ASSIGN.GET_CHECKLIST_ASSIGN_DETAILS_DETAILS,
                                                loSqlArguments));
                }
                // The queries run in one call, and the results are keyed by section name. A
                // selector holding only other numbers, such as [5], leaves the dictionary empty.
                loResponse = loDBManager.GetData(loSQL);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.SUCCESS;
            }

            #endregion

            #region catch
            catch (Exception ex)
            {
                // The exception message becomes the single argument of the exception message text.
                // ProcessStatus is set to FAIL, and the null response is returned after the
                // finally block runs.
                loSqlInjectionCheck = new List<string>();
                loSqlInjectionCheck.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST,
                                               (int)CEnumerator.MessageID.INVALID_EXCEPTION, loSqlInjectionCheck));
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.FAIL;
            }
            #endregion

            #region finally

            finally
            {
                // This runs on every path, including the early invalid-input returns. It logs the
                // END diagnosis after the START logged on entry.
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                loDiagnostics = null;
                loSqlInjectionCheck = null;
                loSqlArguments = null;
                loSQL = null;
                loTypeList = null;
                loUtility = null;
                loModuleList = null;
            }
            #endregion

            return loResponse;
        }

        #endregion GetAssignedChecklists
    }
}
