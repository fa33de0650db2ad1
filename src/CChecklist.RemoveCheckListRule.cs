/*
 * Removes one checklist rule by building three SQL statements from the rule's id and running them
 * in a single ExecuteSQL call. The result is SUCCESS or FAILURE, and messages explaining a failure
 * are added to moBaton.Messages. Diagnostics are started on entry and ended in the finally block.
 */
using System;
using System.Collections.Generic;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_FileManager;
using Wrench_Radar;
using PelvaNix;

namespace PelvaNix
{
    public partial class CChecklist
    {
        public CEnumerator.ReturnCode RemoveCheckListRule(Wrench_DataContract.Checklist.ChecklistRule oRemoveCheckListRule)
        {
            #region Local declarations
            // Every failure path returns this constant, so callers only ever see FAILURE or
            // SUCCESS from this method.
            const CEnumerator.ReturnCode lreRemoveCheckListRuleStatus = CEnumerator.ReturnCode.FAILURE;
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager loDBManager = null;
            string lsDate = System.String.Empty;
            List<string> llResults = null;
            List<string> llParameters = null;
            List<string> llStatements = null;
            #endregion

            try
            {
                loDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.START);

                loDBManager = new Wrench_Utilities.CDBManager(ref moBaton);

                if (oRemoveCheckListRule == null)
                {
                    // A null argument is reported with message 2 and stops the method before any
                    // SQL is built.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ__CCHECKLIST, 2));
                    return lreRemoveCheckListRuleStatus;
                }

                // Only an UnHandledException result from validation aborts the method; any other
                // validation result lets the removal go ahead.
                if (this.ValidateRemoveCheckListRule(oRemoveCheckListRule) == CEnumerator.ReturnCode.UnHandledException)
                    return lreRemoveCheckListRuleStatus;

                llStatements = new List<string>();
                llParameters = new List<string>();
                // The rule id is the only parameter, and all three statements share it. A missing
                // header or id throws here, and the catch block turns that into FAILURE.
                llParameters.Add(oRemoveCheckListRule.checklistRuleHeader.RULE_ID.Value.ToString());

                // The detail rows, then the detail-person rows, are listed before the rule itself,
                // so the rule is removed last.
                llStatements.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZ__CCHECKLIST, CEnumerator.CCHECKLIST.REMOVE_CHECKLIST_RULE_DETAILS.ToInt32(), llParameters));
                llStatements.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZ__CCHECKLIST, CEnumerator.CCHECKLIST.REMOVE_CHECKLIST_RULE_DETAILS_PERSON.ToInt32(), llParameters));
                llStatements.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZ__CCHECKLIST, CEnumerator.CCHECKLIST.REMOVE_CHECKLIST_RULE.ToInt32(), llParameters));

                if (loDBManager.ExecuteSQL(llStatements) == CEnumerator.ReturnCode.FAILURE)
                    return lreRemoveCheckListRuleStatus;

                return  CEnumerator.ReturnCode.SUCCESS;

            }
            catch (Exception ex)
            {
                #region Catch
                llResults = new List<string>();
                llResults.Add(ex.Message);
                // Message 1 carries the exception text.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ__CCHECKLIST, 1, llResults));
                return lreRemoveCheckListRuleStatus;
                #endregion
            }
            finally
            {
                // The END diagnosis runs on every exit, including the early returns, which matches
                // the START call.
                loDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.END);
                loDiagnostics = null;
                loDBManager = null;
                llResults = null;
                llParameters = null;
                llStatements = null;

            }
        }

    }
}
