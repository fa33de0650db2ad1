/*
 * Checks a checklist rule before it is updated, and builds and test-runs its rule text. It rejects
 * a null rule and a caller without modify rights. It then confirms in the database that both the
 * checklist and the rule exist, and requires a related rule for foreign-key rules. When the rule
 * carries details, they are mapped into the rule-text schema dataset, and GenerateRuleText turns
 * that into text. The text is run once inside a filtered query to prove it executes, and only then
 * is it written back to the header. Failures return TerminalError, most of them after adding a
 * message to moBaton.Messages, and success returns Normal.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Checklist;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CChecklist
    {
        /// <summary>
        /// Returns Normal when every check passes. Otherwise it returns TerminalError and stops at
        /// the first failed check, so later checks never run. As a side effect, it may overwrite
        /// RULE_TEXT on the passed rule's header.
        /// </summary>
        private CEnumerator.ReturnCode ValidateUpdateCheckListRule(ChecklistRule oUpdateCheckListRule)
        {
            // Starts as TerminalError so that any exit other than reaching the end of the try
            // block, including the outer catch, reports failure.
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.TerminalError;

            // create some objects
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager = null;
            DataSet odsSource = null;
            string sRuleText = string.Empty;
            string sFilteredSQL = string.Empty;
            List<string> lstMessageTokens = null;
            List<string> lstFilters = null;
            DataSet odSqlDataset = null;
            CUtility oCUtility = null;
            DataSetMapper oMapper = null;
            List<ChecklistRuleDetails> lstRuleDetails = null;
            DataRow dr = null;
            byte BytObjectType = 0; // BCP Table or BAU Table.
            string sMessage = string.Empty;

            try
            {
                // start diagnostics.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Before);

                // set objects
                oCDBManager = new CDBManager(ref moBaton);

                // 1. Validate Rule.
                // 1.1. Checking if the passed rule is null.
                if (oUpdateCheckListRule == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CMessages.BIZCHECKLIST_RULES_OBJECT_NULL), "");
                    eRetVal = CEnumerator.ReturnCode.TerminalError;
                    return eRetVal;
                }

                // Security Check.
                CSecurity oCSecurity = new CSecurity(ref moBaton);

                // Needs exactly Allow for modify access. On any other result it returns without
                // adding a message of its own.
                if (oCSecurity.CheckSecurity<Wrench_Shared.CEnumerator.Masters.Security>(CEnumerator.Objects.Checklist, 25, Wrench_Shared.CEnumerator.Masters.Security.CheckModify, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Allow)
                {
                    eRetVal = CEnumerator.ReturnCode.TerminalError;
                    return eRetVal;
                }

                // 1.2. Checking if the Checklist is already persisted or not.
                odSqlDataset = new DataSet();
                // The checklist id goes in as an Integer equality parameter, and a count below one
                // means the checklist is not in CHECKLIST_MASTER.
                CSQLManager.MakeParm(ref odSqlDataset, "CHECKLIST_ID", CEnumerator.DBManager.DataTypes.Integer, oUpdateCheckListRule.checklistRuleHeader.CHECKLIST_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                if (oCDBManager.GetRowCount("CHECKLIST_MASTER", "CHECKLIST_ID", odSqlDataset) < 1)
                {
                    // New Check list agains which rule is being persisted.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CMessages.BIZCHECKLIST_METADATA_MISSING), "");
                    eRetVal = CEnumerator.ReturnCode.TerminalError;
                    return eRetVal;
                }

                // 1.3. Check if the rule is already persisted or not.
                odSqlDataset = new DataSet();
                // The rule id is the filter here, so the count over CHECKLIST_RULE_HEADER is the
                // number of stored header rows for this rule; zero rows rejects the update.
                CSQLManager.MakeParm(ref odSqlDataset, "RULE_ID", CEnumerator.DBManager.DataTypes.BigInt, oUpdateCheckListRule.checklistRuleHeader.RULE_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                if (oCDBManager.GetRowCount("CHECKLIST_RULE_HEADER", "CHECKLIST_ID", odSqlDataset) < 1)
                {
                    // New Rule.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CMessages.BIZCHECKLIST_RULE_NOTEXISTS), "");
                    eRetVal = CEnumerator.ReturnCode.TerminalError;
                    return eRetVal;
                }

                // 1.5. If it is a Foreign Key Rule, check if the mandatory details are present.
                if (oUpdateCheckListRule.checklistRuleHeader.RULE_TYPE.Value == (int)Wrench_Shared.CEnumerator.AutoCorrect.RuleType.ForeignKey)
                {
                    // A foreign-key rule needs a related rule id greater than zero; zero or a
                    // negative value fails. Other rule types skip this check.
                    if (oUpdateCheckListRule.checklistRuleHeader.RELATED_RULE_ID.Value <= 0)
                    {
                        //forigen key rule can be for same dataset or other dataset here we are check it's belong some dataset or Not
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CMessages.BIZCHECKLIST_RULE_MISSING_CORRECTEDDATASET), "");
                        eRetVal = CEnumerator.ReturnCode.TerminalError;
                        return eRetVal;
                    }
                }

                // 1.6. Create Rule Text.
                if (oUpdateCheckListRule.checklistRuleDetails != null && oUpdateCheckListRule.checklistRuleDetails.Count > 0)
                {
                    // Rule text is only built when details are present; with no details, RULE_TEXT
                    // is left exactly as the caller sent it.
                    oCUtility = new CUtility(ref moBaton);
                    oMapper = new DataSetMapper();
                    odsSource = new DataSet();
                    odsSource = oCUtility.GetSchemaRuleText();
                    // Computed over all details before the filter below, so a constant-value
                    // detail counts even when it has no key values.
                    bool ContainConstantValue = oUpdateCheckListRule.checklistRuleDetails.Any(x => x.OPERATION_ID == (int)CEnumerator.Utilities.Operators.ConstantValue);
                    // Fills the schema returned by GetSchemaRuleText with the rule's header and
                    // detail data; Tables[1] of this dataset receives the key-value rows added
                    // below.
                    odsSource = oMapper.MakeDataSet<ChecklistRule>(oUpdateCheckListRule, odsSource);
                    // Keeps only details that have at least one key value, so the loop below never
                    // sees an empty value list.
                    lstRuleDetails = oUpdateCheckListRule.checklistRuleDetails.Where(x => x.PROPERTY_KEY_VALUE != null && x.PROPERTY_KEY_VALUE.Count > 0).ToList();

                    if (lstRuleDetails != null && lstRuleDetails.Count > 0)
                    {
                        for (int i = 0; i < lstRuleDetails.Count; i++)
                        {
                            // A value-in detail adds one row per value, keyed by SL_NO. For
                            // example, SL_NO 3 with values "A" and "B" adds rows (3, "A") and (3,
                            // "B").
                            if (lstRuleDetails[i].OPERATION_ID == (int)CEnumerator.Utilities.Operators.ValueIn)
                            {
                                if (lstRuleDetails[i].PROPERTY_KEY_VALUE != null && lstRuleDetails[i].PROPERTY_KEY_VALUE.Count > 0)
                                {
                                    for (int j = 0; j < lstRuleDetails[i].PROPERTY_KEY_VALUE.Count; j++)
                                    {
                                        dr = odsSource.Tables[1].NewRow();
                                        dr["SL_NO"] = lstRuleDetails[i].SL_NO;
                                        dr["PROPERTY_KEY_VALUE"] = lstRuleDetails[i].PROPERTY_KEY_VALUE[j];
                                        odsSource.Tables[1].Rows.Add(dr);
                                    }
                                }
                            }
                            else if (lstRuleDetails[i].OPERATION_ID == (int)CEnumerator.Utilities.Operators.SQLStatement)
                            {
                                // An SQL-statement detail adds one row per value as well, but
                                // keyed by CRITERIA_ID taken from RULE_DETAIL_ID instead of SL_NO.
                                // Details with any other operation contribute no key-value rows.
                                if (lstRuleDetails[i].PROPERTY_KEY_VALUE != null && lstRuleDetails[i].PROPERTY_KEY_VALUE.Count > 0)
                                {
                                    for (int j = 0; j < lstRuleDetails[i].PROPERTY_KEY_VALUE.Count; j++)
                                    {
                                        dr = odsSource.Tables[1].NewRow();
                                        dr["CRITERIA_ID"] = lstRuleDetails[i].RULE_DETAIL_ID;
                                        dr["PROPERTY_KEY_VALUE"] = lstRuleDetails[i].PROPERTY_KEY_VALUE[j];
                                        odsSource.Tables[1].Rows.Add(dr);
                                    }
                                }
                            }
                        }
                        // Commits the added rows so that they are no longer marked as added in the
                        // dataset passed to GenerateRuleText.
                        odsSource.AcceptChanges();
                    }

                    // Fills sRuleText and sMessage by reference. A TerminalError result aborts the
                    // validation without adding a message here.
                    if (oCUtility.GenerateRuleText(CEnumerator.Objects.Unknown, odsSource, ref sRuleText, ref sMessage, CEnumerator.Utilities.RuleType.None) == CEnumerator.ReturnCode.TerminalError)
                    {
                        eRetVal = CEnumerator.ReturnCode.TerminalError;
                        return eRetVal;
                    }

                    // Empty text means there is nothing to test-run; the only other outcome is the
                    // constant-value case below.
                    if (sRuleText.Length > 0)
                    {
                        odSqlDataset = new DataSet();
                        CSQLManager.MakeParm(ref odSqlDataset, "RULE_ID", CEnumerator.DBManager.DataTypes.BigInt, oUpdateCheckListRule.checklistRuleHeader.RULE_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        // Reads the stored OBJECT_TYPE of this rule's header. If the read fails,
                        // the rule is reported as a restricted type.
                        if (oCDBManager.GetFieldValue<byte>("CHECKLIST_RULE_HEADER", "OBJECT_TYPE", ref BytObjectType, odSqlDataset) == CEnumerator.ReturnCode.TerminalError)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CMessages.BIZCHECKLIST_RULE_RESTRICTEDTYPE), "");
                            eRetVal = CEnumerator.ReturnCode.TerminalError;
                            return eRetVal;
                        }

                        // Type 0 and type 1 pick different SQL templates. Any other value leaves
                        // sFilteredSQL empty for the query below.
                        if (BytObjectType == 0)
                        {
                            lstFilters = new List<string>();
                            // The text is appended as an extra AND condition, with every single
                            // quote replaced by a placeholder token before GetSQL builds the
                            // statement.
                            lstFilters.Add(" AND " + sRuleText.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                            sFilteredSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CMessages.BIZCHECKLIST_RULESQL, lstFilters);

                        }
                        if (BytObjectType == 1)
                        {
                            lstFilters = new List<string>();
                            lstFilters.Add(" AND " + sRuleText.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));

                            sFilteredSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CMessages.BIZCHECKLIST_BAU_RULESQL, lstFilters);

                        }

                        // The query result is discarded. Only whether the SQL runs matters, and
                        // RULE_TEXT is assigned only after it runs without throwing.
                        try
                        {
                            // Fetch Stats.
                            oCDBManager.GetData(sFilteredSQL);
                            oUpdateCheckListRule.checklistRuleHeader.RULE_TEXT = sRuleText;
                        }
                        catch
                        {
                            // Any exception from the test query is reported as a missing dataset
                            // property, whatever its real cause.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CMessages.BIZCHECKLIST_RULE_DATASET_PROP_MISSING), "");
                            eRetVal = CEnumerator.ReturnCode.TerminalError;
                            return eRetVal;
                        }
                    }
                    else if (ContainConstantValue)
                    {
                        // No generated text but a constant-value operator present clears any stale
                        // RULE_TEXT. Without a constant value, the caller's text stays.
                        oUpdateCheckListRule.checklistRuleHeader.RULE_TEXT = string.Empty;
                    }
                }

                // Reached only after every check above, so Normal is the sole success result.
                eRetVal = CEnumerator.ReturnCode.Normal;

            }
            catch (Exception ex)
            {
                // The exception text is passed as the message token. eRetVal is still
                // TerminalError here, so the method reports failure.
                lstMessageTokens = new List<string>();
                lstMessageTokens.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CMessages.BIZCHECKLIST_ADDRULE_EXCEPTION, lstMessageTokens));
            }
            finally
            {
                // wrap up diagnostics.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.AfterFinally);

                // clean up
                oDiag = null;
                // Releases the working objects whether the method returned early, finished, or
                // threw.
                oCDBManager = null;
                odsSource = null;
                lstMessageTokens = null;
                lstFilters = null;
                odSqlDataset = null;
                oCUtility = null;
                oMapper = null;
            }
            return eRetVal;
        }
    }
}
