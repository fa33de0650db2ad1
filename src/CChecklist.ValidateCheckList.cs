/*
 * The partial class CChecklist holds triggered-checklist operations that all share moBaton for the
 * user id, login, time zone and message list. UpdateTriggeredChecklist builds one header UPDATE
 * and one UPDATE per item that has changed fields, runs them in a single ExecuteSQL call, and then
 * removes replaced attachments before adding new ones. GetCheckListCriteria builds two named
 * queries that share an optional filter condition and fetches them together. ValidateCheckList
 * first checks whether the checklist type enforces completion, runs each stage rule against the
 * trigger if it does, and then uses a message count to decide the result. LogOperation writes one
 * operation-log row with an id taken from GetNextId.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Wrench_DataContract.Checklist;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator.Utilities;
using DataRequest = Wrench_DataContract.Utilities.DataRequest;
using DataResponse = Wrench_DataContract.Utilities.DataResponse;

namespace PelvaNix
{
    /// <summary>
    /// Class file containing checklist related operations and methods
    /// </summary>
    public partial class CChecklist
    {
        /// <summary>
        /// Method to Update Checklist items from Triggered Checklist
        /// </summary>
        /// <param name="oUpdateTriggeredCheckList"> ChecklistTransaction object</param>
        /// <returns>Returns the operation result, Success or Failure</returns>
        public CEnumerator.ReturnCode UpdateTriggeredChecklist(ChecklistTransaction oUpdateTriggeredCheckList)
        {
            // The result starts as GeneralError, so every early return reports failure; only
            // reaching the end of the try block sets Success.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.GeneralError;
            // Each method brackets its work with a diagnostics Start and Finish, and the Finish
            // call in the finally block runs even after an early return.
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);

            CDBManager oDBManager = null;
            DataSet oDataSet = null;
            string sSQL = string.Empty;
            List<string> oParamList = null;
            List<string> oParameter = null;
            List<string> oSQL = null;
            string sSetStatement = string.Empty;
            List<ChecklistTriggerAttachment> oDeleteTriggerAttachment = null;
            List<ChecklistTriggerAttachment> oAddTriggerAttachments = null;
            try
            {
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oDBManager = new CDBManager(ref moBaton);

                // Validate the input object
                if (oUpdateTriggeredCheckList is null)
                {
                    // 6654-The methods for this service report doesn't have any input object ('x'.'y')
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, 2));
                    // A return inside try still runs the finally block, so the Finish diagnosis is
                    // logged here as well.
                    return eReturnCode;
                }

                // Only a GeneralError from the validation helper stops the update; that helper
                // adds its own messages.
                if (ValidateUpdateTriggeredChecklist(oUpdateTriggeredCheckList) == CEnumerator.ReturnCode.GeneralError)
                    return eReturnCode;

                // Collects every statement so they can all be sent to the database in one
                // ExecuteSQL call.
                oSQL = new List<string>();
                
                // Update Checklist header
                oDataSet = new DataSet();
                // Header remarks go into the SET clause only when non-empty, so a null or empty
                // remark leaves that column out of the update.
                if (!string.IsNullOrEmpty(oUpdateTriggeredCheckList.checklistTransactionHeader.CHECKLIST_REMARKS))
                {
                    CSQLManager.MakeParm(ref oDataSet, "CHECKLIST_REMARKS", CEnumerator.DBManager.DataTypes.Text,
                                      oUpdateTriggeredCheckList.checklistTransactionHeader.CHECKLIST_REMARKS, CEnumerator.DBManager.DBOperators.Equal);
                }
                // The editor id and the edit time are always added, so the header SET clause is
                // never empty.
                CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_USER_ID", CEnumerator.DBManager.DataTypes.Numeral, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DateTime, new CTools(ref moBaton).GetDate(CEnumerator.TimeAccuracy.Second), CEnumerator.DBManager.DBOperators.Equal);
                // GetSetStatement turns the parameter rows collected in oDataSet into a SET
                // clause, using the caller's time zone.
                sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSet);
                oParameter = new List<string>();
                oParameter.Add(sSetStatement);
                // The template expects the SET clause first and then the trigger id. If
                // CHECKLIST_TRIGGER_ID has no value, .Value throws and the catch block reports
                // message 1.
                oParameter.Add(oUpdateTriggeredCheckList.checklistTransactionHeader.CHECKLIST_TRIGGER_ID.Value.ToString());
                // The header statement is always added, so oSQL holds at least one entry from here
                // on.
                oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.SQLNames.UpdateTriggeredChecklistHeader, oParameter));
                if (oUpdateTriggeredCheckList.checklistTransactionDetails != null && oUpdateTriggeredCheckList.checklistTransactionDetails.Count > 0)
                {
                    // Items are handled in list order, and each one yields at most one UPDATE
                    // statement.
                    for (int i = 0; i < oUpdateTriggeredCheckList.checklistTransactionDetails.Count; i++)
                    {
                        // A fresh DataSet for each item keeps fields from the previous item out of
                        // this item's SET clause.
                        oDataSet = new DataSet();
                        // Status and check result are written only when they have a value, so a
                        // null in the request keeps the stored value.
                        if (oUpdateTriggeredCheckList.checklistTransactionDetails[i].ITEM_STATUS.HasValue)
                        {
                            CSQLManager.MakeParm(ref oDataSet, "ITEM_STATUS", CEnumerator.DBManager.DataTypes.Numeral, oUpdateTriggeredCheckList.checklistTransactionDetails[i].ITEM_STATUS.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        }
                        // Item remarks are checked against null only, so an empty string is
                        // written to the column. Header remarks skip empty strings instead.
                        if (oUpdateTriggeredCheckList.checklistTransactionDetails[i].ITEM_REMARKS != null)
                        {
                            CSQLManager.MakeParm(ref oDataSet, "ITEM_REMARKS", CEnumerator.DBManager.DataTypes.Text, oUpdateTriggeredCheckList.checklistTransactionDetails[i].ITEM_REMARKS, CEnumerator.DBManager.DBOperators.Equal);
                        }
                        if (oUpdateTriggeredCheckList.checklistTransactionDetails[i].CHECK_RESULT.HasValue)
                        {
                            CSQLManager.MakeParm(ref oDataSet, "CHECK_RESULT", CEnumerator.DBManager.DataTypes.Numeral, oUpdateTriggeredCheckList.checklistTransactionDetails[i].CHECK_RESULT.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        }
                        // An item with no status, remarks or result has no parameter rows and gets
                        // no statement. For example, an item that carries only its ids is skipped.
                        if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                        {
                            sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSet);
                            oParameter = new List<string>();
                            oParameter.Add(sSetStatement);
                            // The item is keyed by trigger id and item id, in the order the
                            // UpdateTriggeredChecklistItems template expects after the SET clause.
                            oParameter.Add(oUpdateTriggeredCheckList.checklistTransactionDetails[i].CHECKLIST_TRIGGER_ID.Value.ToString());
                            oParameter.Add(oUpdateTriggeredCheckList.checklistTransactionDetails[i].CHECKLIST_ITEM_ID.Value.ToString());
                            oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.SQLNames.UpdateTriggeredChecklistItems, oParameter));
                        }
                    }
                }
                // All header and item updates go to the database in one call. On failure the
                // method returns before any attachment is touched.
                if (oSQL.Count > 0 && oDBManager.ExecuteSQL(oSQL) == CEnumerator.ReturnCode.GeneralError)
                    return eReturnCode;

                //Update the associated files
                if (oUpdateTriggeredCheckList.checklistTriggerAttachments != null && oUpdateTriggeredCheckList.checklistTriggerAttachments.Count > 0)
                {
                    //STEP1: Delete the file
                    oDeleteTriggerAttachment = oUpdateTriggeredCheckList.checklistTriggerAttachments.Where(x => x.OPERATION_ID == (int)CEnumerator.AttachmentOperation.Replaced).ToList();
                    // Only entries marked Replaced trigger a removal. The whole transaction is
                    // passed to the helper, and this filtered list only decides whether the call
                    // is made.
                    if (oDeleteTriggerAttachment != null && oDeleteTriggerAttachment.Count > 0)
                    {
                        // Removal runs before addition. A failure here returns GeneralError, but
                        // the header and item updates already executed above stay applied.
                        if (RemoveChecklistTriggerAttachment(oUpdateTriggeredCheckList) == CEnumerator.ReturnCode.GeneralError)
                        {
                            return eReturnCode;
                        }
                    }
                    
                    //STEP2: Add the file
                    oAddTriggerAttachments = oUpdateTriggeredCheckList.checklistTriggerAttachments.Where(x => x.OPERATION_ID == (int)CEnumerator.AttachmentOperation.New).ToList();
                    // Only entries marked New trigger the add call, which again receives the whole
                    // transaction.
                    if (oAddTriggerAttachments != null && oAddTriggerAttachments.Count > 0)
                    {
                        // An add failure returns GeneralError after the updates and any removal
                        // have already run.
                        if (AddChecklistTriggerAttachment(oUpdateTriggeredCheckList) == CEnumerator.ReturnCode.GeneralError)
                        {
                            return eReturnCode;
                        }
                    }

                }
                // Success is set only after the updates and both attachment steps have completed
                // without a GeneralError.
                eReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // The exception text becomes the parameter of CHECKLIST message 1, and the result
                // stays GeneralError.
                oParamList = new List<string> { ex.Message };
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, 1,
                                   oParamList));
            }
            finally
            {
                // Runs on every path, including early returns and exceptions.
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostic = null;
                oDBManager = null;
                oDataSet = null;
                oParamList = null;
                oParameter = null;
                oAddTriggerAttachments = null;
                oDeleteTriggerAttachment = null;
            }
            return eReturnCode;
        }
        /// <summary>
        /// Method to Get Checklist criteria
        /// </summary>
        /// <param name="oCheckListCriteria">Filter coditions</param>
        /// <returns>List of Checklist criteria</returns>
        public DataResponse GetCheckListCriteria(DataRequest oCheckListCriteria)
        {
            // This method returns data, not a code; the outcome is reported through
            // moBaton.Messages.ProcessStatus.
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            // Starts as an empty response, so an exception returns an empty DataResponse rather
            // than null.
            DataResponse oDataReponse = new DataResponse();
            List<string> oParamList = null;
            List<string> parameters = null;
            string sQuery = string.Empty;
            Dictionary<string, string> dctMasterQuery = null;
            string sCondition = string.Empty;
            CUtility oUtility = null;
            CTools oTools = new CTools(ref moBaton); 
            
            try
            {
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oUtility = new CUtility(ref moBaton);

                // A null or empty filter list gives no extra condition. The request itself is not
                // null-checked, so a null request throws and ends in the catch block.
                if (oCheckListCriteria.filterCriteria != null && oCheckListCriteria.filterCriteria.Count > 0)
                {
                    // If MakeFilterCondition returns an empty string, no condition is added.
                    sCondition = oUtility.MakeFilterCondition(oCheckListCriteria.filterCriteria);
                    if(sCondition.Length > 0)
                    {
                       // For example, a condition of "A = 1" becomes " AND ( A = 1 )", ready to be
                       // appended to a WHERE clause in the template.
                       sCondition = " AND " + "( " + sCondition + " )"; 
                    }
                }

                dctMasterQuery = new Dictionary<string, string>();
                oDBManager = new CDBManager(ref moBaton);

                //Get Checklist Criterias
                parameters = new List<string>();
                // The first template parameter is always filled, with an empty string when there
                // is no condition, so the later parameter positions stay fixed.
                if(sCondition.Length > 0)
                {
                    parameters.Add(sCondition);
                }
                else
                {
                    parameters.Add(string.Empty);
                }
                // The second and third parameters are language-specific column names for the
                // display name and the description.
                parameters.Add(oTools.GetLanguageSpecificField("DISPLAY_FIELD_NAME"));
                parameters.Add(oTools.GetLanguageSpecificField("DESCRIPTION"));
                // The dictionary key names the result set that this query fills in the response.
                dctMasterQuery.Add("CHECKLIST_CRITERIA", CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.SQLNames.GetCheckListCriteria, parameters));

                //Get LOV values for the checklist critera
                parameters = new List<string>();
                // The LOV query takes only the condition parameter.
                if (sCondition.Length > 0)
                {
                    parameters.Add(sCondition);
                }
                else
                {
                    parameters.Add(string.Empty);
                }

                // Both queries share the same filter condition, so their results describe the same
                // set of criteria.
                dctMasterQuery.Add("CHECKLIST_CRITERIA_LOV", CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.SQLNames.GetCheckListCriteriaLOV, parameters));
              
                // Both entries have been added by this point, so the count is always 2 here.
                if (dctMasterQuery.Count > 0)
                {
                    // Both named queries are fetched together, and the result replaces the empty
                    // response.
                    oDataReponse = oDBManager.GetData(dctMasterQuery);
                }

                // Success is recorded on moBaton because the return value carries only data.
                moBaton.Messages.ProcessStatus = (int) CEnumerator.ReturnCode.Success;
            }



            catch (Exception ex)
            {
                oParamList = new List<string> { ex.Message };
                // Unlike the other methods, this one reports the exception under SERVICE message
                // 1.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SERVICE, 1, oParamList));
                // Marks the failure so callers can tell an empty response from an error.
                moBaton.Messages.ProcessStatus = (int) CEnumerator.ReturnCode.GeneralError;
            }
            finally
            {
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostic = null;
                oDBManager = null;
                parameters = null;
                oParamList = null;
                dctMasterQuery = null;
            }

            // On error this is either the empty response or whatever GetData returned before the
            // exception.
            return oDataReponse;
        }
        /// <summary>
        /// Method to Validate Checklist
        /// </summary>
        /// <param name="oValidateCheckList"> ChecklistClosure Detail object</param>
        /// <returns>Returns Success and Failure</returns>
        public CEnumerator.ReturnCode ValidateCheckList(ChecklistClosureDetail oValidateCheckList, List<FilterCriteria> filterCriteria = null)
        {
            // Returns Success when the checklist may be closed and GeneralError when it may not,
            // or when a lookup fails.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.GeneralError;
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            DataSet oDataSet = null;
            DataSet oResultSet = null;
            DataSet oValidationData = null;
            string sSQL = string.Empty;
            List<SQL> oSQL = null;
            List<string> oParamList = null;
            CUtility oUtility = new CUtility(ref moBaton);
            DataSetMapper oDataSetMapper = new DataSetMapper();
            var iResult = -1;
            int iCount = -1;
            string filter = string.Empty;
            string ruleText = string.Empty;
            // Holds the trigger id when the checklist is treated as failing validation; -1 means
            // passed.
            int resultChecklistTriggerID = -1;
            List<string> oParameter = null;
            try
            {
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oDBManager = new CDBManager(ref moBaton);
                CTools oTools = new CTools(ref moBaton); 
                // A null closure detail is rejected with CHECKLIST message 2.
                if (oValidateCheckList == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, 2));
                    return eReturnCode;
                }

                // Check if Enforce Completion did not set for the checklist type
                sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.GENERAL, (int)CEnumerator.General.SQLNames.GetChecklistTypeDetail), "CHKLST_TOBE_COMPLETED");
                oSQL = new List<SQL>();
                oSQL.Add(new SQL { Query = sSQL, Parameter = oParameter });
                oDataSet = new DataSet();
                oDataSet = oDBManager.GetData(oSQL, false);

                // If the type detail is missing, the method fails with CHECKLIST message 3.
                if (oDataSet == null || oDataSet.Tables.Count < 1 || oDataSet.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, 3));
                    return eReturnCode;
                }

                // Only the first row is read. A value that cannot be parsed becomes 0, and any
                // value other than 1 skips validation and returns Success.
                Int32.TryParse(oDataSet.Tables[0].Rows[0]["CHKLST_TOBE_COMPLETED"].ToString(), out iResult);
                if (iResult == 1)
                {
                    // The id is preset to the trigger id. If there are no rules or filterCriteria
                    // is null, this positive id sends the flow straight to the message count
                    // below; for example, trigger 57 with no filter goes on to the count.
                    resultChecklistTriggerID = oValidateCheckList.CHECKLIST_TRIGGER_ID;
                    oParameter = new List<string>();
                    oParameter.Add(oValidateCheckList.CHECKLIST_TRIGGER_ID.ToString());
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.SQLNames.GetCheckValidationStageCriteria);
                    oSQL = new List<SQL>();
                    oSQL.Add(new SQL { Query = sSQL, Parameter = oParameter });
                    oValidationData = new DataSet();
                    oValidationData = oDBManager.GetData(oSQL, true);

                    // Rules run only when at least one rule row exists and filter criteria were
                    // supplied.
                    if ((oValidationData != null) && (oValidationData.Tables.Count > 0) && (oValidationData.Tables[0].Rows.Count > 0) && (filterCriteria != null))
                    {

                        // Get the Stage Id from filter criteria
                        resultChecklistTriggerID = -1;
                        // Picks every filter value whose property is exactly "WTSDT.STAGE_ID";
                        // several entries may match.
                        List<string> oStageId = (from x in filterCriteria where x.PROPERTY == "WTSDT.STAGE_ID" select x.PROPERTY_VALUE).ToList();
                        if (oStageId != null && oStageId.Count() > 0)
                        {
                            List<string> oStageIdValues = new List<string>();
                            foreach (string sStageId in oStageId)
                            {
                                // Each value may hold a comma-separated list. A null value becomes
                                // one empty part, which fails to parse below.
                                foreach (string sStageIdPart in (sStageId ?? string.Empty).Split(','))
                                {
                                    long lStageId;
                                    // Each part is trimmed and parsed as an integer, which allows
                                    // a leading sign. For example, "12, 7" yields "12" and "7";
                                    // any non-integer part, including an empty one, fails the
                                    // whole validation with message 2.
                                    if (!long.TryParse(sStageIdPart.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out lStageId))
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, 2));
                                        return eReturnCode;
                                    }
                                    // The part is re-formatted with the invariant culture, so the
                                    // joined filter holds only integer text.
                                    oStageIdValues.Add(lStageId.ToString(CultureInfo.InvariantCulture));
                                }
                            }
                            // For example, entries "12, 7" and "3" give the filter "12,7,3". With
                            // no stage entries the filter stays an empty string.
                            filter = string.Join(",", oStageIdValues);
                        }

                        // Loop through each validation rule available for the checklist
                        for (int iRecIndex = 0; iRecIndex < oValidationData.Tables[0].Rows.Count; iRecIndex++)
                        {
                            ruleText = oValidationData.Tables[0].Rows[iRecIndex]["RULE_TEXT"].ToString();
                            if (ruleText.Length > 0)
                            {
                                // An empty rule text passes an empty string, so the template gets
                                // no extra rule condition.
                                ruleText = " AND " + "( " + ruleText + " )";
                                // Single quotes in the rule are swapped for the marker text before
                                // the rule is passed as a template parameter.
                                ruleText = ruleText.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*");
                            }

                            // Execute the SQL
                            oParameter = new List<string>();
                            // Parameter order is trigger id, stage filter, and then the rule
                            // condition, as the ValidateCheckList template expects.
                            oParameter.Add(oValidateCheckList.CHECKLIST_TRIGGER_ID.ToString());
                            oParameter.Add(filter.ToString());
                            oParameter.Add(ruleText);
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.SQLNames.ValidateCheckList, oParameter);
                            oResultSet = new DataSet();
                            oResultSet = oDBManager.GetData(sSQL,true);

                            if (oResultSet != null && oResultSet.Tables.Count > 0 && oResultSet.Tables[0].Rows.Count > 0)
                            {
                                // A row whose id cannot be parsed sets 0, which counts as passing.
                                Int32.TryParse(oResultSet.Tables[0].Rows[0]["CHECKLIST_TRIGGER_ID"].ToString(), out resultChecklistTriggerID);
                            }

                        }

                    }
                   
                    // If Checklist failed the validation
                    if (resultChecklistTriggerID > 0)
                    {
                     
                        // The message lookup is keyed by trigger id, user id and login name.
                        oParameter = new List<string>();
                        oParameter.Add(oValidateCheckList.CHECKLIST_TRIGGER_ID.ToString());
                        oParameter.Add(moBaton.iUserId.ToString());
                        oParameter.Add(moBaton.msLoginName);
                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.SQLNames.GetChecklistValidationMessage);
                        oSQL = new List<SQL>();
                        oSQL.Add(new SQL { Query = sSQL, Parameter = oParameter });
                        oDataSet = new DataSet();
                        oDataSet = oDBManager.GetData(oSQL,false);

                        // If the count row is missing, the method fails with CHECKLIST message 3.
                        if (oDataSet == null || oDataSet.Tables.Count < 1 || oDataSet.Tables[0].Rows.Count < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, 3));
                            return eReturnCode;
                        }

                        // An unparseable count becomes 0, so the checklist is allowed.
                        Int32.TryParse(oDataSet.Tables[0].Rows[0]["CNT"].ToString(), out iCount);
                        // A positive id with a count of 0 still ends in Success; only a count
                        // above zero blocks it.
                        if (iCount > 0)
                        {
                            // CHECKLIST message 44 reports that validation failed.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, 44));
                            return eReturnCode;
                        }
                    }

                }
                // Reached when completion is not enforced, when no rule matched, or when the
                // message count was zero.
                eReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                oParamList = new List<string> { ex.Message };
                // The exception text is passed to CHECKLIST message 1, and the result stays
                // GeneralError.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, 1,
                                    oParamList));
            }
            finally
            {
                // Runs on every path, including the early returns above.
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostic = null;
                oDBManager = null;
                oParamList = null;
            }
            return eReturnCode;
        }
        /// <summary>
        /// Method to log checklist operations
        /// </summary>
        /// <param name="eOperation">Operaion</param>
        /// <param name="iChecklistItemID">Checklist Item ID</param>
        /// <param name="sDescription">Description</param>
        /// <param name="iObjectID">Object ID</param>
        /// <param name="iObjectType">Object type</param>
        /// <returns>Returns Success or Failure on the operation</returns>
        public CEnumerator.ReturnCode LogOperation(CEnumerator.Checklist.Operations eOperation, int iChecklistItemID,
                                                   string sDescription, int iObjectID = -1, int iObjectType = -1)
        {
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
            CTools oTools = null;
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.GeneralError;
            DataSet oDataset = null;
            int iLogID = 0;
            string sSQL = string.Empty;

            List<string> oParamList = null;
            try
            {
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // Validate the input parameter
                if (iChecklistItemID < 1)
                {
                    // An item id below 1 is rejected with CHECKLIST message 2, and nothing is
                    // written.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, 2));
                    return eReturnCode;
                }

                // The database manager and tools are created only after the input check has
                // passed.
                CDBManager oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                // Get log ID
                iLogID = GetNextId(CEnumerator.Checklist.Identifiers.ChecklistOperationLog, 1);

                // Build SQL to add a new record
                CSQLManager.MakeParm(ref oDataset, "OPERATION_LOG_ID", CEnumerator.DBManager.DataTypes.Numeral, iLogID.ToString(),
                                                 CEnumerator.DBManager.DBOperators.Equal);
                // The operation enum is stored as its integer value.
                CSQLManager.MakeParm(ref oDataset, "OPERATION_TYPE", CEnumerator.DBManager.DataTypes.Numeral, ((int)eOperation).ToString(),
                                                 CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDataset, "CHECKLIST_ITEM_ID", CEnumerator.DBManager.DataTypes.Numeral, iChecklistItemID.ToString(),
                                                 CEnumerator.DBManager.DBOperators.Equal);
                // An object id of 0 or the default -1 leaves OBJECT_ID out of the row.
                if (iObjectID > 0)
                {
                    CSQLManager.MakeParm(ref oDataset, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Numeral, iObjectID.ToString(),
                                         CEnumerator.DBManager.DBOperators.Equal);
                }
                // OBJECT_TYPE is left out only for negative values, so a type of 0 is written; for
                // example, id 0 with type 0 stores only the type.
                if (iObjectType > -1)
                {
                    CSQLManager.MakeParm(ref oDataset, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Numeral, iObjectType.ToString(),
                                         CEnumerator.DBManager.DBOperators.Equal);
                }
                CSQLManager.MakeParm(ref oDataset, "USER_ID", CEnumerator.DBManager.DataTypes.Numeral, moBaton.iUserId.ToString(),
                                                 CEnumerator.DBManager.DBOperators.Equal);
                // The log time uses the Date type and GetDate() with no accuracy argument, unlike
                // the DateTime at second accuracy used for the header edit time.
                CSQLManager.MakeParm(ref oDataset, "LOG_TIME", CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(),
                                                 CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDataset, "DESCRIPTION", CEnumerator.DBManager.DataTypes.Text, sDescription,
                                                 CEnumerator.DBManager.DBOperators.Equal);
                // The IP_ADDRESS column is filled from the workstation id held on moBaton.
                CSQLManager.MakeParm(ref oDataset, "IP_ADDRESS", CEnumerator.DBManager.DataTypes.Text, moBaton.msWorkStationID.ToString(),
                                                 CEnumerator.DBManager.DBOperators.Equal);
                // GetSQL builds the statement for the CHECKLIST_OPERATION_LOG table from the
                // collected column rows.
                sSQL = CSQLManager.GetSQL("CHECKLIST_OPERATION_LOG", oDataset);
                // Any result other than Success is reported as COMMON message 26.
                if (oDBManager.ExecuteSQL(sSQL) != CEnumerator.ReturnCode.Success)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 26));
                    return eReturnCode;
                }

                eReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                oParamList = new List<string> { ex.Message };
                // Exceptions here are reported under COMMON message 1, not the checklist module.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 1,
                                           oParamList));
                // Set again explicitly, although the result is already GeneralError on every path
                // into this block.
                eReturnCode = CEnumerator.ReturnCode.GeneralError;
            }
            finally
            {
                // Runs on every path, including the early returns.
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostic = null;
                oDataset = null;
                oTools = null;
                oParamList = null;
            }
            // Success only when the insert statement executed successfully.
            return eReturnCode;
        }
    }
}
