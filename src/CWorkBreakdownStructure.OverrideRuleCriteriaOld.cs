/*
 * Two private helpers for rule inheritance on work-breakdown tasks. OverrideRuleCriteriaOld loads
 * the rule set for a task and matches it against the supplied rule rows. For each static rule with
 * an actual finish date, it builds one UPDATE that copies that rule's criteria values and stamps
 * who overrode it and when, then runs all the UPDATEs in one ExecuteSQL call.
 * ValidateInheritRulesetToTask checks that a rule set exists, reads its order id and, when that id
 * is positive, requires view-order access for the logged-in user. Both report missing input and
 * exceptions as messages on moBaton and return a ReturnCode instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Shared;
using static Wrench_Shared.CEnumerator;
using static Wrench_Utilities.CTools;
using static Wrench_Utilities.CDBManager;
using static Wrench_Utilities.CXmlManager;
using static Wrench_Utilities.CWatermarker;
using static Wrench_Shared.CEnumerator.WBS;
using static Wrench_SQLBank.CSQLManager;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        #region Inheriting Rules

        /// <summary>
        /// Returns OperationFailed on missing input, an exception or a failed batch. Returns
        /// Successful when the rule-set query gives null or no row qualifies. Returns
        /// DataManipulationSuccessful when the batch of updates succeeds.
        /// </summary>
        private ReturnCode OverrideRuleCriteriaOld(int iTaskId, DataTable oDtRules)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            ReturnCode iRC = ReturnCode.OperationFailed;
            CDBManager oDBManager;
            DataSet oDsXML = null;
            DataSet oDs = null;
            DataRow[] oDrs = null;
            List<string> oParms = null;
            List<string> oLstSql = null;
            List<string> oReturnParms = null;
            string sSet = string.Empty;
            string sRule = string.Empty;

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.UnSpecified);
                // A task id of zero or less, a null table or an empty table stops the method
                // before any database access.
                if (iTaskId < 1 || oDtRules == null || oDtRules.Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WBS, (int)WbsMsgs.REQUIRED_VALUES_MISSING, null, 1));
                    return iRC;
                }

                oDBManager = new CDBManager(ref moBaton);
                oDsXML = new DataSet();

                oParms = new List<string>();
                oParms.Add(iTaskId.ToString());
                // The task id is the only parameter; the rows read here supply the criteria values
                // and the TASK_ID and RULE_ID keys used in each UPDATE.
                oDsXML = oDBManager.GetData(CSQLManager.GetSQL(Modules.WBS, (int)ProcAct.GetRuleSetNew, oParms), false);

                // A null result is treated as having no rules to override, so it counts as success
                // rather than failure.
                if (oDsXML == null)
                {
                    iRC = ReturnCode.Successful; //NOTARULE
                    return iRC;
                }
                oLstSql = new List<string>();

                for (int i = 0; i < oDtRules.Rows.Count; i++)
                {
                    // A DBNull finish date turns into an empty string, so rules with no actual
                    // finish date are skipped.
                    if (oDtRules.Rows[i]["ACT_FINISH_DATE"].ToString().Length > 0)
                    {
                        // The rule type is compared as text against the enum's integer value. For
                        // example, a column holding 2 matches only if RuleTypes.Static is 2.
                        if (oDtRules.Rows[i]["RULE_TYPE"].ToString().Equals(((int)RuleTypes.Static).ToString()))
                        {
                            // The filter is built by concatenating RULE_ID, and only the first
                            // matching row is used.
                            oDrs = oDsXML.Tables[0].Select("RULE_ID=" + oDtRules.Rows[i]["RULE_ID"].ToString());
                            if (oDrs.Count() > 0)
                            {
                                sRule = string.Empty;
                                sRule = oDrs[0]["RULE_TEXT_INTERNAL"].ToString();
                                oDs = new DataSet();
                                // A criterion goes into the SET clause only when its value is
                                // non-empty and the rule text mentions the column name. The name
                                // check is a plain substring test, so a criterion the rule never
                                // names is left out even if it has a value.
                                if (oDrs[0]["USER_REV_NO_VALUE"].ToString().Length > 0 && sRule.Contains("USER_REV_NO_VALUE")) MakeParm(ref oDs, "USER_REV_NO_VALUE", DBManager.DataTypes.INT32, oDrs[0]["USER_REV_NO_VALUE"].ToString(), DBManager.DBOperators.Equals);
                                if (oDrs[0]["APP_STAT_CODE"].ToString().Length > 0 && sRule.Contains("APP_STAT_CODE")) MakeParm(ref oDs, "APP_STAT_CODE", DBManager.DataTypes.INT32, oDrs[0]["APP_STAT_CODE"].ToString(), DBManager.DBOperators.Equals);
                                if (oDrs[0]["INTR_STAT_CODE"].ToString().Length > 0 && sRule.Contains("INTR_STAT_CODE")) MakeParm(ref oDs, "INTR_STAT_CODE", DBManager.DataTypes.INT32, oDrs[0]["INTR_STAT_CODE"].ToString(), DBManager.DBOperators.Equals);
                                if (oDrs[0]["LCS_CODE"].ToString().Length > 0 && sRule.Contains("LCS_CODE")) MakeParm(ref oDs, "LCS_CODE", DBManager.DataTypes.INT32, oDrs[0]["LCS_CODE"].ToString(), DBManager.DBOperators.Equals);
                                if (oDrs[0]["WF_TEAM_ID"].ToString().Length > 0 && sRule.Contains("WF_TEAM_ID")) MakeParm(ref oDs, "WF_TEAM_ID", DBManager.DataTypes.STRING, oDrs[0]["WF_TEAM_ID"].ToString(), DBManager.DBOperators.Equals);
                                if (oDrs[0]["COMPLETION_PERCENTAGE"].ToString().Length > 0 && sRule.Contains("COMPLETION_PERCENTAGE")) MakeParm(ref oDs, "COMPLETION_PERCENTAGE", DBManager.DataTypes.DECIMAL, oDrs[0]["COMPLETION_PERCENTAGE"].ToString(), DBManager.DBOperators.Equals);
                                if (oDrs[0]["DOCUMENT_ATTACHED"].ToString().Length > 0 && sRule.Contains("DOCUMENT_ATTACHED")) MakeParm(ref oDs, "DOCUMENT_ATTACHED", DBManager.DataTypes.STRING, oDrs[0]["DOCUMENT_ATTACHED"].ToString(), DBManager.DBOperators.Equals);
                                if (oDrs[0]["ASSOCIATION_TYPE"].ToString().Length > 0 && sRule.Contains("ASSOCIATION_TYPE")) MakeParm(ref oDs, "ASSOCIATION_TYPE", DBManager.DataTypes.STRING, oDrs[0]["ASSOCIATION_TYPE"].ToString(), DBManager.DBOperators.Equals);
                                if (oDrs[0]["LINK_TYPE"].ToString().Length > 0 && sRule.Contains("LINK_TYPE")) MakeParm(ref oDs, "LINK_TYPE", DBManager.DataTypes.STRING, oDrs[0]["LINK_TYPE"].ToString(), DBManager.DBOperators.Equals);
                                if (oDrs[0]["DOC_GENO_KEY"].ToString().Length > 0 && sRule.Contains("DOC_GENO_KEY")) MakeParm(ref oDs, "DOC_GENO_KEY", DBManager.DataTypes.STRING, oDrs[0]["DOC_GENO_KEY"].ToString(), DBManager.DBOperators.Equals);
                                // The three audit columns are added for every matched rule,
                                // whatever criteria were found. RULE_OVERRIDEN joins the login
                                // name and a formatted date into one sentence.
                                MakeParm(ref oDs, "RULE_OVERRIDEN", DBManager.DataTypes.STRING, "Overridden by " + moBaton.msLoginName + " on " + oTools.GetDate(TimeAccuracy.Bil, false,Utilities.CustomDateFormat.Type0), DBManager.DBOperators.Equals);
                                MakeParm(ref oDs, "OVERRIDDEN_BY", DBManager.DataTypes.STRING, moBaton.msLoginName, DBManager.DBOperators.Equals);
                                MakeParm(ref oDs, "OVERRIDDEN_ON", DBManager.DataTypes.DATETIME, oTools.GetDate(TimeAccuracy.Bil, true,Utilities.CustomDateFormat.Type0), DBManager.DBOperators.Equals);
                                // The SET statement is built from every parameter gathered in oDs,
                                // using the client's time zone.
                                sSet = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs);
                                oParms = new List<string>();
                                oParms.Add(sSet);
                                oParms.Add(oDrs[0]["TASK_ID"].ToString());
                                oParms.Add(oDrs[0]["RULE_ID"].ToString());
                                // Each statement is only queued here; nothing is written until
                                // every rule row has been examined.
                                oLstSql.Add(CSQLManager.GetSQL(Modules.WBS, (int)ProcAct.UpdateRule, oParms));
                            }
                        }
                    }
                }

                // The queued statements go to a single ExecuteSQL call. Any result other than
                // DataManipulationSuccessful becomes OperationFailed.
                if (oLstSql != null && oLstSql.Count > 0)
                {
                    if (oDBManager.ExecuteSQL(oLstSql) == ReturnCode.DataManipulationSuccessful)
                        iRC = ReturnCode.DataManipulationSuccessful;
                    else iRC = ReturnCode.OperationFailed;
                    return iRC;
                }

                // Reached when no rule row qualified, so the database is left untouched.
                iRC = ReturnCode.Successful;

                return iRC;

            }
            catch (Exception eX)
            {
                // The exception text is passed as the message parameter, and iRC still holds
                // OperationFailed.
                oReturnParms = new List<string>();
                oReturnParms.Add(eX.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WBS, (int)WbsMsgs.EXCEPTION_OCCURED, oReturnParms, 1));
                return iRC;
            }
            finally
            {
                // Runs on every exit path, including the early returns, so the checkpoint
                // diagnosis is always logged.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.CheckPoint);
                oDiagnostics = null;
                oDBManager = null;
                oTools = null;
                oDrs = null;
                oDsXML = null;
                oDs = null;
                sSet = null;
                oLstSql = null;
                oParms = null;
                oReturnParms = null;
            }
        }
        /// <summary>
        /// Returns GetDataSuccessful only when the rule set exists, its ORDER_ID can be read and
        /// any security check passes. Otherwise it returns OperationFailed.
        /// </summary>
        private ReturnCode ValidateInheritRulesetToTask(int iRuleSetId)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            ReturnCode iRC = ReturnCode.OperationFailed;
            List<string> oReturnParms = null;
            DataSet oDsParms = null;
            bool bContinue = true;
            int iOrderId = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.UnSpecified);
                // Ids of zero or less are rejected at once with a required-values message.
                if (iRuleSetId <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WBS, (int)WbsMsgs.REQUIRED_VALUES_MISSING, null, 1),
                        "", -1, -1, "", 1);
                    return iRC;
                }
                CDBManager oDBManager = new CDBManager(ref moBaton);
                oDsParms = new DataSet();
                MakeParm(ref oDsParms, "RULE_SET_ID", DBManager.DataTypes.STRING, iRuleSetId.ToString(), DBManager.DBOperators.Equals);
                // A missing rule set adds a message but does not return, so the ORDER_ID lookup
                // below still runs.
                if (oDBManager.GetRowCount("ORDER_RULE_SET_MSTR", "RULE_SET_ID", oDsParms) <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ORDER, (int)OrderMsgs.RULESET_DOESNOT_EXIST, null, 1),
                        "", -1, -1, "", 1);
                    bContinue = false;
                }
                // A fresh parameter set is built because the one above has already been used for
                // the count query.
                oDsParms = new DataSet();
                MakeParm(ref oDsParms, "RULE_SET_ID", DBManager.DataTypes.STRING, iRuleSetId.ToString(), DBManager.DBOperators.Equals);
                // A failed read clears bContinue without adding a message of its own.
                if (oDBManager.GetFieldValue<int>("ORDER_RULE_SET_MSTR", "ORDER_ID", ref iOrderId, oDsParms)
                    != ReturnCode.GetDataSuccessful)
                {
                    bContinue = false;
                }

                // If the read did not set iOrderId, it stays at -1 and the security check is
                // skipped. An order id of 0 also skips it.
                if (iOrderId > 0) // order id could be 0
                {
                    // Any answer other than Allow fails the validation, and no message is added
                    // for the denial.
                    if (new CSecurity(ref moBaton).CheckSecurity<Wrench_Shared.CEnumerator.Project.Security>(Objects.Document,
                        iOrderId, Wrench_Shared.CEnumerator.Project.Security.ViewOrder, moBaton.msLoginName) !=
                        SecurityAccess.Allow)
                    {
                        bContinue = false;
                    }
                }
                // Each failed check only cleared bContinue, so this single test turns all of them
                // into one result.
                if (bContinue) iRC = ReturnCode.GetDataSuccessful;
                return iRC;
            }
            catch (Exception eX)
            {
                oReturnParms = new List<string>();
                oReturnParms.Add(eX.Message);
                // On an exception the method still returns OperationFailed, because iRC is set to
                // success only at the very end.
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WBS, (int)WbsMsgs.EXCEPTION_OCCURED, oReturnParms, 1));
                return iRC;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.CheckPoint);
                oDiagnostics = null;
                oReturnParms = null;
                oDsParms = null;
            }
        }
        #endregion
    }
}
