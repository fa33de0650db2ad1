/*
 * Reads checklist history for an object and validates the pending checklists raised for an object
 * and user. GetCheckListHistory scans the request's property list for an object ID, an object type
 * and any number of section codes, and turns the request's filter criteria into an extra AND
 * clause. It then builds one SQL statement per selected section (header, details, attachments) and
 * runs them together in one GetData call. ValidateCheckList queries the pending checklist triggers
 * for an object, type and user, optionally closes each one and then passes it to the other
 * ValidateCheckList overload, stopping at the first Error. Both methods catch exceptions and
 * record them in moBaton.Messages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using static Wrench_Shared.CEnumerator;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_DataContract.Checklist ;
using Wrench_DataContract.Utilities ;
using Wrench_DataContract.Checklist;
namespace PelvaNix
{
    public partial class CChecklist
    {
        /// <summary>
        /// Returns null when the request or its property list is missing, or when the object ID or
        /// type is out of range; otherwise it returns the GetData result.
        /// moBaton.Messages.ProcessStatus is 1 on success and -1 on any failure, so callers must
        /// check it as well as the return value.
        /// </summary>
        public DataResponse GetCheckListHistory(DataRequest oCheckListHistoryRequest)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<string> lsParameter = null;
            List<string> lsParameterSQL = null;
            Dictionary<string, string> loDictData = null;
            DataResponse loDataResponse = null;
            string lsWhereCondition = string.Empty; 
            long liObjectID = -1;
            long liObjectType = -1;

            List<long> lsListOfResultParameters = null;

            CUtility loUtility = null;
            bool lbIsOnlyChklistDetailsAndHistory = false;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TraceLogger);
                #region Null Ref Data Check
                // Both checks are needed because the loop below indexes objectProperties directly.
                // Returning here still runs the finally block, so the trace exit is logged.
                if (oCheckListHistoryRequest == null || oCheckListHistoryRequest.objectProperties == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChecklistMasterBIZ, 2, null, 1), "", -1, -1, "");
                    moBaton.Messages.ProcessStatus = -1;
                    return loDataResponse;
                }
                #endregion

                #region Create Listing of Result Parameters

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TraceLogger);
                // Names are matched case-insensitively through ToUpper, and only when
                // PROPERTY_VALUE is a boxed long, so an int value is skipped. OBJECT_ID and
                // OBJECT_TYPE keep the last matching entry, while each CHECKLIST_PROPERTIES entry
                // is appended as a section code.
                lsListOfResultParameters = new List<long>();
                for (int i = 0; i < oCheckListHistoryRequest.objectProperties.Count; i++)
                {
                    if (oCheckListHistoryRequest.objectProperties[i].PROPERTY is string && (oCheckListHistoryRequest.objectProperties[i].PROPERTY as string).ToUpper() == "OBJECT_ID"
                             && oCheckListHistoryRequest.objectProperties[i].PROPERTY_VALUE is long)
                    {
                        liObjectID = Convert.ToInt64(oCheckListHistoryRequest.objectProperties[i].PROPERTY_VALUE);
                    }
                    if (oCheckListHistoryRequest.objectProperties[i].PROPERTY is string && (oCheckListHistoryRequest.objectProperties[i].PROPERTY as string).ToUpper() == "OBJECT_TYPE"
                            && oCheckListHistoryRequest.objectProperties[i].PROPERTY_VALUE is long)
                    {
                        liObjectType = Convert.ToInt64(oCheckListHistoryRequest.objectProperties[i].PROPERTY_VALUE);
                    }
                    if (oCheckListHistoryRequest.objectProperties[i].PROPERTY is string && (oCheckListHistoryRequest.objectProperties[i].PROPERTY as string).ToUpper() == "CHECKLIST_PROPERTIES"
                            && oCheckListHistoryRequest.objectProperties[i].PROPERTY_VALUE is long)
                    {
                        lsListOfResultParameters.Add(Convert.ToInt64(oCheckListHistoryRequest.objectProperties[i].PROPERTY_VALUE));
                    }
                }
                #endregion

                #region Build Condition
                loUtility = new CUtility(ref moBaton);
                if (oCheckListHistoryRequest.filterCriteria != null && oCheckListHistoryRequest.filterCriteria.Count > 0)
                {
                    lsWhereCondition = loUtility.MakeFilterCondition(oCheckListHistoryRequest.filterCriteria);
                    // MakeFilterCondition returns a bare condition, which is wrapped so the
                    // templates can append it to their WHERE clause; for example, STATUS = 1
                    // becomes " AND ( STATUS = 1 )". An empty result leaves lsWhereCondition
                    // empty.
                    if (lsWhereCondition.Length > 0)
                    {
                        lsWhereCondition = " AND " + "( " + lsWhereCondition + " )";
                    }
                }
                #endregion

                #region ObjectID / ObjectType Null Check
                // An object ID of 0 or less is rejected, but an object type of 0 is accepted. For
                // example, ID 12 with type 0 passes, while ID 0 with type 5 fails.
                if (liObjectID < 1 || liObjectType < 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChecklistBIZ, 2, null, 1), "", -1, -1, "");
                    moBaton.Messages.ProcessStatus = -1;
                    return loDataResponse;
                }
                #endregion

                loDictData = new Dictionary<string, string>();

                CDBManager oDBManager = new CDBManager(ref moBaton);
                CTools oTools = new CTools(ref moBaton);

                #region Build Statements
                // The response is created before the query runs, so an exception after this point
                // returns an empty response instead of null.
                loDataResponse = new DataResponse();

                // No section codes in the request means all three sections are fetched. The list
                // was created above and can't be null here, so only the count matters.
                if (lsListOfResultParameters == null || lsListOfResultParameters.Count < 1)
                {
                    lbIsOnlyChklistDetailsAndHistory = true;
                }

                // Each selected section gets a fresh parameter list in template order: object ID,
                // object type, then the wrapped filter or an empty string, so the template always
                // receives three values. The enum member name is this query's key in the
                // dictionary passed to GetData, and each key is added at most once.
                if (lsListOfResultParameters.Contains((long)UTILITIES.CHECKLIST_HEADER) || lbIsOnlyChklistDetailsAndHistory == true)
                {
                    lsParameterSQL = new List<string>();
                    lsParameterSQL.Add(liObjectID.ToString());
                    lsParameterSQL.Add(liObjectType.ToString());
                    if (lsWhereCondition.Length > 0)
                    {
                        lsParameterSQL.Add(lsWhereCondition);
                    }
                    else
                    {
                        lsParameterSQL.Add(string.Empty);
                    }
                    loDictData.Add(UTILITIES.CHECKLIST_HEADER.ToString(), CSQLManager.GetSQL(CEnumerator.Modules.ChecklistMasterBIZ, (int)ChecklistSQL.MASTER_CHECKLIST_DATA, lsParameterSQL));
                }

                // Same parameter shape as the header. A request whose only section code is
                // CHECKLIST_DETAILS produces a dictionary with just this entry.
                if (lsListOfResultParameters.Contains((long)UTILITIES.CHECKLIST_DETAILS) || lbIsOnlyChklistDetailsAndHistory == true)
                {
                    lsParameterSQL = new List<string>();
                    lsParameterSQL.Add(liObjectID.ToString());
                    lsParameterSQL.Add(liObjectType.ToString());
                    if (lsWhereCondition.Length > 0)
                    {
                        lsParameterSQL.Add(lsWhereCondition);
                    }
                    else
                    {
                        lsParameterSQL.Add(string.Empty);
                    }
                    loDictData.Add(UTILITIES.CHECKLIST_DETAILS.ToString(), CSQLManager.GetSQL(CEnumerator.Modules.ChecklistMasterBIZ, (int)ChecklistSQL.CHECKLIST_DETAILS, lsParameterSQL));

                }
                // The attachment template gets only the object ID and type, so the filter
                // condition is not applied to attachments.
                if (lsListOfResultParameters.Contains((long) UTILITIES.CHECKLIST_ATTACHMENT_DETAILS) || lbIsOnlyChklistDetailsAndHistory == true)
                {
                    lsParameterSQL = new List<string>();
                    lsParameterSQL.Add(liObjectID.ToString());
                    lsParameterSQL.Add(liObjectType.ToString());
                    loDictData.Add(UTILITIES.CHECKLIST_ATTACHMENT_DETAILS.ToString(), CSQLManager.GetSQL(CEnumerator.Modules.ChecklistMasterBIZ, (int)ChecklistSQL.CHECKLIST_ATTACHMENT_DETAILS, lsParameterSQL));

                }

                #endregion

                // All selected statements go to the database in one GetData call. ProcessStatus is
                // set to success only if that call returns without throwing.
                loDataResponse = oDBManager.GetData(loDictData);
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception ex)
            {
                lsParameter = new List<string>();
                lsParameter.Add(ex.Message);
                // The exception text is passed as the message parameter. loDataResponse is
                // returned as it stands, so it is null or empty depending on how far the try block
                // got.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChecklistMasterBIZ, 1, lsParameter, 1), "", -1, -1, "");
                moBaton.Messages.ProcessStatus = -1;

            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TraceLoggerExit);
                oDiagnostics = null;
                lsParameter = null;
                lsParameterSQL = null;
                loDictData = null;
            }
            return loDataResponse;
        }
        /// <summary>
        /// Returns CheckListValidated when no pending trigger rows exist or every row passes.
        /// Returns Error when the query throws or when closing or validating any row reports Error;
        /// rows after the first failure are not processed.
        /// </summary>
        public CEnumerator.ReturnCode ValidateCheckList(int iTriggerObjectid, int iTriggerObjectType, int iTriggerUserId, int iAutoCloseChecklist = 0,  List<FilterCriteria> FilterCondition = null)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            ChecklistClosureDetail oChecklistClosureDetail = null;
            CEnumerator.ReturnCode lsReturnCode = CEnumerator.ReturnCode.Error;
            DataSet dsCheckList = null; 
            List<string> lsParameter = null;
            List<string> lsParameterSQL = null;
            List<SQL> loSQLList = null;
            string lsQuery = string.Empty;  
            int liChecklistTriggerId = -1; 
             
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TraceLogger);
            
                // The IDs travel as a parameter list next to the query text in an SQL object,
                // instead of being filled into the template by GetSQL as in GetCheckListHistory.
                // The order is object ID, object type, then user ID.
                lsParameterSQL = new List<string>(); 
                lsParameterSQL.Add(iTriggerObjectid.ToString());
                lsParameterSQL.Add(iTriggerObjectType.ToString());
                lsParameterSQL.Add(iTriggerUserId.ToString());            
                lsQuery = CSQLManager.GetSQL(CEnumerator.Modules.ChecklistMasterBIZ, (int)CEnumerator.ChecklistSQL.VALIDATE_PENDING_CHECKLIST);
                 
                loSQLList = new List<SQL>();
                loSQLList.Add(new SQL { Query = lsQuery, Parameter = lsParameterSQL });

                dsCheckList = new DataSet();
                dsCheckList = new CDBManager(ref moBaton).GetData(loSQLList);

                // No result set, or a result set with no rows, means nothing is pending, and that
                // counts as validated.
                if(dsCheckList == null || dsCheckList.Tables.Count <1  || dsCheckList.Tables[0].Rows.Count <1)
                {
                    lsReturnCode = CEnumerator.ReturnCode.CheckListValidated;  
                    return  lsReturnCode;
                }
                for (int i = 0; i <dsCheckList.Tables[0].Rows.Count; i++)
                {
                    // If the column value does not parse as an int, TryParse sets
                    // liChecklistTriggerId to 0, so the closure detail is built with trigger ID 0.
                    // A new detail object is created for each row, and its remarks are fixed to
                    // "Auto Close".
                    int.TryParse(dsCheckList.Tables[0].Rows[i]["CHECKLIST_TRIGGER_ID"].ToString(), out liChecklistTriggerId);
                    oChecklistClosureDetail = new ChecklistClosureDetail();
                    oChecklistClosureDetail.CHECKLIST_TRIGGER_ID = liChecklistTriggerId;

                    oChecklistClosureDetail.CHECKLIST_REMARKS = "Auto Close";
                    // Only the value 1 closes the checklist first, passing false and the caller's
                    // filter to CloseChecklist; any other value only validates. lsReturnCode is
                    // still Error at this point, so returning it reports the failure.
                    if(iAutoCloseChecklist == 1)
                    { 
                        if (CloseChecklist(oChecklistClosureDetail, false, FilterCondition) == CEnumerator.ReturnCode.Error)
                        {
                            return lsReturnCode;
                        }
                    }


                    // Validation runs for every row, after the optional close.
                    if (ValidateCheckList(oChecklistClosureDetail, FilterCondition) == CEnumerator.ReturnCode.Error)
                    {
                        return lsReturnCode;
                    }
                }
                 
                lsReturnCode = CEnumerator.ReturnCode.CheckListValidated ;
            }
            catch (Exception ex)
            {
                lsParameter = new List<string>();
                lsParameter.Add(ex.Message);
                // Errors are logged under the TaskAssignmentBIZ module. Unlike
                // GetCheckListHistory, ProcessStatus is not changed here; the Error return code is
                // the failure signal.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskAssignmentBIZ, 1, lsParameter, 1), "", -1, -1, "");
                lsReturnCode = CEnumerator.ReturnCode.Error; 

            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TraceLoggerExit);
                oDiagnostics = null;
                lsParameter = null;
            
            }
            return lsReturnCode;
        }
    }
}
