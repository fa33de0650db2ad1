/*
 * Builds and runs the queries that fetch a checklist's rule data. GetCheckListRules reads a
 * checklist ID, three optional filter strings and any number of section codes from the request's
 * property list. It then adds one SQL statement per selected section (rule header, rule details,
 * rule filter) to a dictionary and executes them all in one GetData call. When no section codes
 * are sent, all three sections are fetched. Validation failures return null and set ProcessStatus
 * to Failure.
 */
namespace PelvaNix {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Wrench_DataContract.Utilities;
    using Wrench_MessageBank;
    using Wrench_Shared;
    using Wrench_Utilities;
    using System.Web;

    public partial class CChecklist {
        #region "Public Methods"

        /// <summary>
        /// Returns the GetData result on success. It returns null and sets ProcessStatus to Failure
        /// when the request or its property list is missing, or when no checklist ID of at least 1
        /// is sent. An exception after the response is created returns the empty DataResponse.
        /// </summary>
        public DataResponse GetCheckListRules(DataRequest oCheckListRuleDetailsRequest) {

            var loDiag = new CDiagnostics(ref moBaton);
            List<string> loParams = null;
            List<string> loMsgParams = null;
            Dictionary<string, string> loQueries = null;
            DataResponse loResponse = null;
            string lsFilterHeader = string.Empty;
            string lsFilterDetail = string.Empty;
            string lsFilterRule = string.Empty;
            Int64 lnChecklistId = -1;

            List<Int64> loEntityList = null;
            bool nbFetchAllRuleData = false;

            CTools foTools = new CTools(ref moBaton);

            try {
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                #region "Validation"
                if (oCheckListRuleDetailsRequest == null || oCheckListRuleDetailsRequest.objectProperties == null) {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, 2, null, 1));
                    moBaton.Messages.ProcessStatus = (int)CUtility.ExecutionStatus.Failure;
                    return loResponse;
                }
                #endregion
                loEntityList = new List<Int64>();

                var loCUtility = new CUtility(ref moBaton);

                // Property names are compared in upper case. CHECKLIST_ID and the rule section
                // codes must be long values and the three filter entries must be strings; any
                // other entry is ignored. Repeated entries overwrite earlier ones, except section
                // codes, which accumulate.
                for (int lnRow = 0; lnRow < oCheckListRuleDetailsRequest.objectProperties.Count; lnRow++) {

                    if (oCheckListRuleDetailsRequest.objectProperties[lnRow].PROPERTY is string && (oCheckListRuleDetailsRequest.objectProperties[lnRow].PROPERTY as string).ToUpper() == "CHECKLIST_ID" && oCheckListRuleDetailsRequest.objectProperties[lnRow].PROPERTY_VALUE is long) {
                        lnChecklistId = oCheckListRuleDetailsRequest.objectProperties[lnRow].PROPERTY_VALUE;
                    }
                    if (oCheckListRuleDetailsRequest.objectProperties[lnRow].PROPERTY is string && (oCheckListRuleDetailsRequest.objectProperties[lnRow].PROPERTY as string).ToUpper() == "FILTER_CONDITION_HEADER" && oCheckListRuleDetailsRequest.objectProperties[lnRow].PROPERTY_VALUE is string) {
                        lsFilterHeader = oCheckListRuleDetailsRequest.objectProperties[lnRow].PROPERTY_VALUE;
                    }
                    if (oCheckListRuleDetailsRequest.objectProperties[lnRow].PROPERTY is string && (oCheckListRuleDetailsRequest.objectProperties[lnRow].PROPERTY as string).ToUpper() == "FILTER_CONDITION_DETAIL" && oCheckListRuleDetailsRequest.objectProperties[lnRow].PROPERTY_VALUE is string) {
                        lsFilterDetail = oCheckListRuleDetailsRequest.objectProperties[lnRow].PROPERTY_VALUE;
                    }
                    if (oCheckListRuleDetailsRequest.objectProperties[lnRow].PROPERTY is string && (oCheckListRuleDetailsRequest.objectProperties[lnRow].PROPERTY as string).ToUpper() == "FILTER_CONDITION_FILTER" && oCheckListRuleDetailsRequest.objectProperties[lnRow].PROPERTY_VALUE is string) {
                        lsFilterRule = oCheckListRuleDetailsRequest.objectProperties[lnRow].PROPERTY_VALUE;
                    }
                    if (oCheckListRuleDetailsRequest.objectProperties[lnRow].PROPERTY is string && (oCheckListRuleDetailsRequest.objectProperties[lnRow].PROPERTY as string).ToUpper() == "CHECKLIST_RULE_PROPERTIES" && oCheckListRuleDetailsRequest.objectProperties[lnRow].PROPERTY_VALUE is long) {
                        loEntityList.Add(oCheckListRuleDetailsRequest.objectProperties[lnRow].PROPERTY_VALUE);
                    }
                }
                // The ID stays -1 when no valid CHECKLIST_ID was sent, so this check also catches
                // a missing ID.
                if (lnChecklistId < 1) {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, 2, null, 1));
                    moBaton.Messages.ProcessStatus = (int)CUtility.ExecutionStatus.Failure;
                    return loResponse;
                }

                loQueries = new Dictionary<string, string>();
                var loCDBManager = new CDBManager(ref moBaton);
                loResponse = new DataResponse();

                #region " Header "
                // Section codes map as 0 = header, 1 = details and 2 = filter. A list such as [1,
                // 2] fetches details and filter only, and an empty list fetches all three.
                if (loEntityList == null || loEntityList.Count < 1) nbFetchAllRuleData = true;

                if (loEntityList.Contains(0) || nbFetchAllRuleData) {
                    loParams = new List<string>();
                    loParams.Add(lnChecklistId.ToString());

                    // The filter string is passed through exactly as sent, with no " AND ( )"
                    // wrapping. An empty string is passed when none was sent, so the template
                    // still gets two parameters.
                    if (lsFilterHeader.Length > 0) {
                        loParams.Add(lsFilterHeader);
                    } else {
                        loParams.Add(string.Empty);
                    }
                    loQueries.Add("CHECKLIST_RULE_HEADER", Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, 15, loParams));
                }
                #endregion

                #region " Details  "
                if (loEntityList.Contains(1) || nbFetchAllRuleData) {
                    loParams = new List<string>();
                    loParams.Add(lnChecklistId.ToString());

                    // The details template takes three parameters: the checklist ID, the filter
                    // text, and the language-specific name of the DESCRIPTION column from CTools.
                    // The column name is added whether or not a filter is present.
                    if (lsFilterDetail.Length > 0) {
                        loParams.Add(lsFilterDetail);
                        loParams.Add(foTools.GetLanguageSpecificField("DESCRIPTION"));
                    } else {
                        loParams.Add(string.Empty);
                        loParams.Add(foTools.GetLanguageSpecificField("DESCRIPTION"));
                    }
                    loQueries.Add("CHECKLIST_RULE_DETAILS", Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, 16, loParams));
                }
                #endregion

                #region " Filter  "
                if (loEntityList.Contains(2) || nbFetchAllRuleData) {
                    loParams = new List<string>();
                    loParams.Add(lnChecklistId.ToString());

                    if (lsFilterRule.Length > 0) {
                        loParams.Add(lsFilterRule);
                    } else {
                        loParams.Add(string.Empty);
                    }
                    loQueries.Add("CHECKLIST_RULE_FILTER", Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, 19, loParams));
                }
                #endregion

                // The dictionary keys name each query. Each key is added at most once, so Add
                // can't hit a duplicate key.
                loResponse = loCDBManager.GetData(loQueries);

                moBaton.Messages.ProcessStatus = (int)CUtility.ExecutionStatus.Success;
            } catch (Exception ex) {
                loMsgParams = new List<string>();
                loMsgParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, 1, loMsgParams, 1));
                moBaton.Messages.ProcessStatus = (int)CUtility.ExecutionStatus.Failure;
            } finally {
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                loDiag = null;

                loMsgParams = null;
                loParams = null;
                loQueries = null;
            }

            return loResponse;
        }
        #endregion
    }
}
