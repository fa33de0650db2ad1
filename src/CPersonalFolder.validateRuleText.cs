/*
 * Derives task-delay flags and rule-text rows for a personal folder from DataSet tables.
 * GetTaskDelayFields widens a requested field list with the five source columns that the delay
 * expressions read, so a query built from that list returns what GetTaskDelay needs. GetTaskDelay
 * then replaces IS_DELAYED in the first table with a computed expression column based on the
 * current date, and adds or replaces DELAY_REASON the same way. validateRuleText looks up the
 * folder's object type, loads the stored criteria into one schema-shaped table and turns the
 * supplied ELSE, IF and FOREACH rules into rows of a second. GetTaskDelay and GetTaskDelayFields
 * log entry and exit through diagnostics bound to the shared moBaton.
 */
#region NAMESPACE
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Configuration;
using Wrench_DataContract;
using Wrench_DataContract.PersonalFolder;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
#endregion //NAMESPACE

namespace PelvaNix
{
    public partial class CPersonalFolder
    {
        /// <summary>
        /// Returns SUCCESS only when the first table already holds all six listed columns. If any
        /// of them is missing, nothing changes and UNINITIALIZED comes back. An exception also
        /// leaves UNINITIALIZED and adds an error message to moBaton. The caller's DataSet is
        /// changed in place.
        /// </summary>
        public CEnumerator.ReturnCode GetTaskDelay(ref DataSet roDsTasks)
        {
            CEnumerator.ReturnCode eReturnStatus = CEnumerator.ReturnCode.UNINITIALIZED;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CTools oTool = new CTools(ref moBaton);
            string sCurrentDate = string.Empty;
            List<String> lsMessageParameters = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                // IS_DELAYED must already exist, so the caller has to have requested it.
                // GetTaskDelayFields adds the other five columns to a field list when IS_DELAYED
                // or DELAY_REASON is asked for.
                if (roDsTasks.Tables[0].Columns.Contains("TASK_STATUS") && 
                    roDsTasks.Tables[0].Columns.Contains("FORECAST_START_DATE") &&
                    roDsTasks.Tables[0].Columns.Contains("FORECAST_FINISH_DATE") &&
                    roDsTasks.Tables[0].Columns.Contains("NEXT_MAND_DATE") &&
                    roDsTasks.Tables[0].Columns.Contains("ACT_FINISH_DATE") &&
                    roDsTasks.Tables[0].Columns.Contains("IS_DELAYED"))
                {
                    if (roDsTasks.Tables[0].Columns.Contains("IS_DELAYED"))
                    {
                        // The fetched IS_DELAYED is dropped so a column of that name can be
                        // re-added with an expression, since a table can't hold two columns with
                        // one name.
                        roDsTasks.Tables[0].Columns.Remove("IS_DELAYED");
                    }
                    // The date is read once, so every date test in the expression compares against
                    // the same value. It is spliced in as a quoted literal, so each row is judged
                    // against the date at the time of this call, not against later dates.
                    sCurrentDate = oTool.GetDate();
                    // Codes: status 0 with a forecast start before today gives 1. Any other status
                    // but 4 gives 2 when there is no mandatory date and the forecast finish is
                    // past, or when a past mandatory date equals the forecast finish. It gives 3
                    // when a past mandatory date differs from the forecast finish. Status 4 gives
                    // 4 when the forecast finish is earlier than the actual finish. Everything
                    // else, including a null forecast start on status 0, gives 0. Example:
                    // TASK_STATUS 2, NEXT_MAND_DATE yesterday, FORECAST_FINISH_DATE next week
                    // gives 3.
                    roDsTasks.Tables[0].Columns.Add("IS_DELAYED", typeof(int),
                        "IIF    (TASK_STATUS <>4 "+
                        "       ,IIF    ((TASK_STATUS = 0 )"+
                        "               ,IIF(FORECAST_START_DATE IS NULL , 0, "+
                        "                   IIF(FORECAST_START_DATE <'"+sCurrentDate+"',1,0))"+ //FORECAST_START_DATE
                        "               ,"+ //-> It has started
                        "   IIF(NEXT_MAND_DATE IS NULL ,"+ //<-----NEXT_MAND_DATE"
                        "       IIF((FORECAST_FINISH_DATE<'"+sCurrentDate+"' AND TASK_STATUS <>4),2,0),"+ //"-> No mandatory dates, check FORECAST_FINISH_DATE, ACT_FINISH_DATE
                        "       IIF((NEXT_MAND_DATE<'"+sCurrentDate+"' AND TASK_STATUS <>4),"+ //"-> It has Mandatory dates, check Mandatory dates
                        "           IIF(NEXT_MAND_DATE = FORECAST_FINISH_DATE,2,3),0)))"+ //"-> If mandatory date does not match with forecast finish date, Milestone
                        "       ,IIF((FORECAST_FINISH_DATE< ACT_FINISH_DATE AND TASK_STATUS = 4),4,0)"+
                        "       )");
                    // DELAY_REASON is added only after IS_DELAYED because its expression reads
                    // IS_DELAYED, which must exist when the column is added.
                    if (roDsTasks.Tables[0].Columns.Contains("DELAY_REASON"))
                    {
                        roDsTasks.Tables[0].Columns.Remove("DELAY_REASON");
                    }
                    // Maps each IS_DELAYED code to a fixed English sentence; code 0 and any
                    // unmatched value give an empty string. Example: IS_DELAYED 3 yields the
                    // milestone sentence.
                    roDsTasks.Tables[0].Columns.Add("DELAY_REASON", typeof(string),
                        "IIF(IS_DELAYED = 0 , '',\r\n                                IIF(IS_DELAYED = 1,'Forecasted start date elapsed but task not started',\r\n                                    IIF(IS_DELAYED = 2,'Forecasted finish date elapsed but task not completed',\r\n                                        IIF(IS_DELAYED = 3,'Forecasted finish date elapsed but milestone not achieved',\r\n                                            IIF(IS_DELAYED = 4,'Task completed with Actual completion exceeding Forecasted completion','')))))");

                    eReturnStatus = CEnumerator.ReturnCode.SUCCESS;
                }
            }
            catch (Exception oException)
            {
                //Add a generic unanticipated error message to the baton.
                lsMessageParameters = new List<string>();
                lsMessageParameters.Add(oException.Message);
                // The exception text is the only parameter of the generic ACCESS_ERROR message.
                // The method then returns UNINITIALIZED instead of rethrowing.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC,
                                        (int)CEnumerator.CDGeneric.ACCESS_ERROR,
                                        lsMessageParameters,
                                        (int)CEnumerator.MessageType.ERROR));
            }
            finally
            {
                // Runs on every path, including the missing-column case and after an exception, so
                // each Entry log gets its Exit.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                oDiagnostics = null;
                lsMessageParameters = null;
                oTool = null;
            }
            return eReturnStatus;
        }

        /// <summary>
        /// Returns the comma-separated field list, extended when IS_DELAYED or DELAY_REASON is
        /// requested. Example: "TASK_NAME,IS_DELAYED" becomes
        /// "TASK_NAME,IS_DELAYED,TASK_STATUS,FORECAST_START_DATE,FORECAST_FINISH_DATE,NEXT_MAND_DATE,ACT_FINISH_DATE".
        /// A blank list comes back unchanged. A null list throws from Trim; there is no catch,
        /// though the finally block still logs Exit.
        /// </summary>
        public string GetTaskDelayFields(string sFieldList)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                if (sFieldList.Trim().Length > 0)
                {
                    // All tests are plain substring checks on the whole string, so a field whose
                    // name contains one of these names counts as present and nothing is appended
                    // for it.
                    if (sFieldList.Contains("IS_DELAYED") || sFieldList.Contains("DELAY_REASON"))
                    {
                        if (!sFieldList.Contains("TASK_STATUS"))
                        {
                            // Each name is appended with a leading comma, which relies on the list
                            // being non-blank, as checked above.
                            sFieldList += ",TASK_STATUS";
                        }
                        if (!sFieldList.Contains("FORECAST_START_DATE"))
                        {
                            sFieldList += ",FORECAST_START_DATE";
                        }
                        if (!sFieldList.Contains("FORECAST_FINISH_DATE"))
                        {
                            sFieldList += ",FORECAST_FINISH_DATE";
                        }
                        if (!sFieldList.Contains("NEXT_MAND_DATE"))
                        {
                            sFieldList += ",NEXT_MAND_DATE";
                        }
                        if (!sFieldList.Contains("ACT_FINISH_DATE"))
                        {
                            sFieldList += ",ACT_FINISH_DATE";
                        }
                    }
                }
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                oDiagnostics = null;
            }
            return sFieldList;
        }
        
        /// <summary>
        /// Reads the folder's OBJECT_TYPE for the header's FOLDER_ID, then fills two DataSets
        /// shaped by GetSchemaRuleText. oRulePPText is filled from the stored criteria query, and
        /// oRuleText from the supplied rules, grouped as ELSE, IF then FOREACH. Within each group,
        /// rules are ordered by SL_NO. Any exception goes back to the caller.
        /// </summary>
        public CEnumerator.ReturnCode validateRuleText(PersonalFolder oManagePersonalFolderRule,ref string rule)
        {
            CEnumerator.ReturnCode eReturnStatus = CEnumerator.ReturnCode.UNINITIALIZED;

            List<String> sMessageParameters = null;
            List<String> lsSQLs = null;
            DataSet oRuleText = new DataSet();
            List<PersonalFolderRule> lstPersonalFolderRules = null;
            List<PersonalFolderRule> lstMandatoryPPRules = null;
            List<PersonalFolderRule> lstCompoundRules = null;
            List<PersonalFolderRule> lstSubRules = new List<PersonalFolderRule>();
            DataSet oRulePPText = null;
            int iObjectType = -1;


            CTools oTool = new CTools(ref moBaton);
            DataSet oDataSet = null;
            CCustomProperties oCustomProperties = null;
            DataSet oDSRule = null;

            try
            {
                CUtility moUtility = new CUtility(ref moBaton);
                CDBManager moDBManager = new CDBManager(ref moBaton);
                oCustomProperties = new CCustomProperties(ref moBaton);
                oDataSet = new DataSet();
                // FOLDER_ID becomes a single equality parameter for the lookup; a header without a
                // FOLDER_ID is sent as -1.
                CSQLManager.MakeParm(ref oDataSet, "FOLDER_ID",
                    CEnumerator.DBManager.DataTypes.INT,
                    oManagePersonalFolderRule.personalFolderHeader.FOLDER_ID.HasValue ? oManagePersonalFolderRule.personalFolderHeader.FOLDER_ID.ToString() : "-1", 
                    CEnumerator.DBManager.DBOperators.Equals);
                // iObjectType stays -1 unless a value is found. The criteria query below runs only
                // for a non-negative type; otherwise lstSubRules and oRuleText stay empty and no
                // rule is taken.
                moDBManager.GetFieldValue<int>("PERSONAL_FOLDER", "OBJECT_TYPE", ref iObjectType, oDataSet);
                if (iObjectType >= 0)
                {
                    lstSubRules = new List<PersonalFolderRule>();
                    // Sorting by SL_NO here fixes the order in which the rows of each operation
                    // group are appended below.
                    lstSubRules = (from x in oManagePersonalFolderRule.personalFolderRules orderby x.SL_NO select x).ToList();

                    oRuleText = new DataSet();
                    // Both DataSets come from the same schema call, so their first tables share
                    // the columns written below, such as OBJECT_ID, CRITERIA_ID, SL_NO, OPERATOR,
                    // PROPERTY_ID and the CONDITION fields.
                    oRuleText = moUtility.GetSchemaRuleText();
                    oRulePPText = new DataSet();
                    oRulePPText = moUtility.GetSchemaRuleText();
                    sMessageParameters = new List<string>();
                    lsSQLs = new List<string>();
                    // Five values go to GetSQL in this order: the folder id, the language-specific
                    // names for DESCRIPTION, DISPLAY_FIELD_NAME and LOV_VALUE, then the
                    // custom-field object type derived from OBJECT_TYPE.
                    sMessageParameters.Add( oManagePersonalFolderRule.personalFolderHeader.FOLDER_ID.HasValue ? oManagePersonalFolderRule.personalFolderHeader.FOLDER_ID.ToString() : "-1");
                    sMessageParameters.Add(oTool.GetLanguageSpecificField("DESCRIPTION"));
                    sMessageParameters.Add(oTool.GetLanguageSpecificField("DISPLAY_FIELD_NAME"));
                    sMessageParameters.Add(oTool.GetLanguageSpecificField("LOV_VALUE"));
                    sMessageParameters.Add(oCustomProperties.GetCustomFieldObjectType(iObjectType).ToString());
                    oDSRule = new DataSet();
                    lsSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC,
                                                     (int)CEnumerator.PrimitiveQueries.PF_CRITRIA_RULE_TEXT,
                                                     sMessageParameters));
                    // GetData takes a list of SQL texts; only the first result table is read
                    // below.
                    oDSRule = moDBManager.GetData(lsSQLs,false);
                }
                // The copy runs only when the query returned rows. When the type lookup gave a
                // negative value, oDSRule is still null, so the null oRulePPText is never
                // dereferenced.
                if (oDSRule != null && oDSRule.Tables.Count > 0 && oDSRule.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < oDSRule.Tables[0].Rows.Count; i++)
                    {
                        // Query columns map to the schema under different names: FOLDER_ID goes to
                        // OBJECT_ID and PF_CRITERIA_ID goes to CRITERIA_ID.
                        DataRow dr = oRulePPText.Tables[0].NewRow();
                        dr["OBJECT_ID"] = oDSRule.Tables[0].Rows[i]["FOLDER_ID"];
                        dr["CRITERIA_ID"] = oDSRule.Tables[0].Rows[i]["PF_CRITERIA_ID"];
                        dr["SL_NO"] = oDSRule.Tables[0].Rows[i]["SL_NO"];
                        dr["OPERATOR"] = oDSRule.Tables[0].Rows[i]["OPERATOR"];
                        dr["PROPERTY_ID"] = oDSRule.Tables[0].Rows[i]["PROPERTY_ID"];
                        dr["PROPERTY_TYPE"] = oDSRule.Tables[0].Rows[i]["PROPERTY_TYPE"];
                        // Optional values are copied only when they aren't DBNull; otherwise the
                        // new row keeps that column's default.
                        if (oDSRule.Tables[0].Rows[i]["PROPERTY_VALUE"] != DBNull.Value)
                            dr["PROPERTY_VALUE"] = oDSRule.Tables[0].Rows[i]["PROPERTY_VALUE"];
                        if (oDSRule.Tables[0].Rows[i]["CONDITION1"] != DBNull.Value)
                            dr["CONDITION1"] = oDSRule.Tables[0].Rows[i]["CONDITION1"];
                        if (oDSRule.Tables[0].Rows[i]["CONDITION2"] != DBNull.Value)
                            dr["CONDITION2"] = oDSRule.Tables[0].Rows[i]["CONDITION2"];
                        if (oDSRule.Tables[0].Rows[i]["CONDITION3"] != DBNull.Value)
                            dr["CONDITION3"] = oDSRule.Tables[0].Rows[i]["CONDITION3"];
                        oRulePPText.Tables[0].Rows.Add(dr);
                    }
                }


                lstPersonalFolderRules = new List<PersonalFolderRule>();
                // ELSE rules carry only their criteria id, the folder id and the operation; their
                // operator, property and condition fields are not copied.
                lstPersonalFolderRules = (from y in lstSubRules where y.OPERATION_ID == (int)CEnumerator.RuleConditions.ELSE select y).ToList<PersonalFolderRule>();

                if (lstPersonalFolderRules != null)
                {
                    for (int i = 0; i < lstPersonalFolderRules.Count(); i++)
                    {
                        DataRow dr = oRuleText.Tables[0].NewRow();
                        dr["CRITERIA_ID"] = lstPersonalFolderRules[i].PF_CRITERIA_ID;
                        dr["OBJECT_ID"] = oManagePersonalFolderRule.personalFolderHeader.FOLDER_ID;
                        dr["OPERATION_ID"] = (int)CEnumerator.RuleConditions.ELSE;
                        oRuleText.Tables[0].Rows.Add(dr);
                    }
                    // AcceptChanges marks the added rows Unchanged, so later change tracking on
                    // this table treats them as existing rows rather than additions.
                    oRuleText.AcceptChanges();
                }

                lstMandatoryPPRules = new List<PersonalFolderRule>();
                // IF rows copy the operator, property and condition fields but not PF_CRITERIA_ID,
                // unlike the ELSE and FOREACH groups.
                lstMandatoryPPRules = (from y in lstSubRules where y.OPERATION_ID == (int)CEnumerator.RuleConditions.IF select y).ToList<PersonalFolderRule>();
                if (lstMandatoryPPRules != null)
                {
                    for (int i = 0; i < lstMandatoryPPRules.Count; i++)
                    {
                        DataRow dr = oRuleText.Tables[0].NewRow();
                        dr["OBJECT_ID"] = oManagePersonalFolderRule.personalFolderHeader.FOLDER_ID;
                        dr["OPERATION_ID"] = (int)CEnumerator.RuleConditions.IF;
                        dr["SL_NO"] = lstMandatoryPPRules[i].SL_NO;
                        dr["OPERATOR"] = lstMandatoryPPRules[i].OPERATOR;
                        dr["PROPERTY_ID"] = lstMandatoryPPRules[i].PROPERTY_ID;
                        dr["PROPERTY_TYPE"] = lstMandatoryPPRules[i].PROPERTY_TYPE;
                        // Null or empty strings are skipped, so those columns keep the row's
                        // default rather than holding an empty string.
                        if (!String.IsNullOrEmpty(lstMandatoryPPRules[i].PROPERTY_VALUE))
                            dr["PROPERTY_VALUE"] = lstMandatoryPPRules[i].PROPERTY_VALUE;
                        if (!String.IsNullOrEmpty(lstMandatoryPPRules[i].CONDITION1))
                            dr["CONDITION1"] = lstMandatoryPPRules[i].CONDITION1;
                        if (!String.IsNullOrEmpty(lstMandatoryPPRules[i].CONDITION2))
                            dr["CONDITION2"] = lstMandatoryPPRules[i].CONDITION2;
                        if (!String.IsNullOrEmpty(lstMandatoryPPRules[i].CONDITION3))
                            dr["CONDITION3"] = lstMandatoryPPRules[i].CONDITION3;
                        oRuleText.Tables[0].Rows.Add(dr);
                    }
                    oRuleText.AcceptChanges();
                }
                lstCompoundRules = new List<PersonalFolderRule>();
                // FOREACH rows carry both the criteria id and the full property and condition
                // fields. No AcceptChanges follows, so these rows stay in the Added state.
                lstCompoundRules = (from y in lstSubRules where y.OPERATION_ID == (int)CEnumerator.RuleConditions.FOREACH select y).ToList<PersonalFolderRule>();
                if (lstCompoundRules != null)
                {
                    for (int i = 0; i < lstCompoundRules.Count; i++)
                    {
                        DataRow dr = oRuleText.Tables[0].NewRow();
                        dr["OBJECT_ID"] = oManagePersonalFolderRule.personalFolderHeader.FOLDER_ID;
                        dr["OPERATION_ID"] = (int)CEnumerator.RuleConditions.FOREACH;
                        dr["CRITERIA_ID"] = lstCompoundRules[i].PF_CRITERIA_ID;
                        dr["SL_NO"] = lstCompoundRules[i].SL_NO;
                        dr["OPERATOR"] = lstCompoundRules[i].OPERATOR;
                        dr["PROPERTY_ID"] = lstCompoundRules[i].PROPERTY_ID;
                        dr["PROPERTY_TYPE"] = lstCompoundRules[i].PROPERTY_TYPE;
                        if (!String.IsNullOrEmpty(lstCompoundRules[i].PROPERTY_VALUE))
                            dr["PROPERTY_VALUE"] = lstCompoundRules[i].PROPERTY_VALUE;
                        if (!String.IsNullOrEmpty(lstCompoundRules[i].CONDITION1))
                            dr["CONDITION1"] = lstCompoundRules[i].CONDITION1;
                        if (!String.IsNullOrEmpty(lstCompoundRules[i].CONDITION2))
                            dr["CONDITION2"] = lstCompoundRules[i].CONDITION2;
                        if (!String.IsNullOrEmpty(lstCompoundRules[i].CONDITION3))
                            dr["CONDITION3"] = lstCompoundRules[i].CONDITION3;
                        oRuleText.Tables[0].Rows.Add(dr);
                    }
                }
            }
            catch (Exception oException)
            {
                // Exceptions are rethrown here rather than turned into baton messages as in
                // GetTaskDelay.
                throw oException;
            }
            return eReturnStatus;
        }
    }

}
