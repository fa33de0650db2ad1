/*
 * Validates and creates checklist rules, made of a rule header, its detail rows and its filters.
 * ValidateCreateCheckListRule checks the caller's rights, the required header fields, that the
 * checklist exists and that the rule name is unused. When details are given, it also builds the
 * rule's SQL condition and test-runs it inside a constraint query, then writes that condition into
 * the header's RULE_TEXT. CreateCheckListRule opens a transaction, calls the validator, queues the
 * header and detail inserts for one ExecuteSQL call, adds filters through
 * ManageChecklistRuleFilter, and commits. Any early return after the transaction begins is rolled
 * back in its finally block, and faults are reported through moBaton.Messages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PelvaNix.GateWay;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.Workflow;
using Security = Wrench_Shared.CEnumerator.Workflow.Security;

namespace PelvaNix
{
    public partial class CChecklist
    {
        /// <summary>
        /// Returns Success only when every check passes. Each failure returns Failed, mostly with a
        /// CHECKLIST module message, and an exception is caught and reported as message 1 rather
        /// than rethrown. It also changes its argument: the generated rule text is stored in
        /// checklistRuleHeader.RULE_TEXT, so a caller that builds the header insert after this call
        /// picks the text up.
        /// </summary>
        public CEnumerator.ReturnCode ValidateCreateCheckListRule(Wrench_DataContract.Checklist.ChecklistRule oCreateCheckListRule)
        {
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Failed;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDB = null;
            DataSet oDS = null;
            string sConstraint = string.Empty;
            string srule_text = string.Empty;
            List<string> sParms = null;
            List<string> CheckSQLConstraints = null;
            DataSet dsRule;
            CUtility oUtility = new CUtility(ref moBaton);
            DataSetMapper oDataSetMapper = new DataSetMapper();
            DataRow drow;
            string sRuleText = string.Empty;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodStart);
                oDB = new CDBManager(ref moBaton);
                if (oCreateCheckListRule == null)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Information, null, CEnumerator.ReturnCode.Failed);
                    return eRetVal;
                }
                
                // The caller needs Read access on the Create_Checklist_Rule security object. A
                // denial returns Failed without adding a message here.
                var res = new CSecurity( ref moBaton).CheckSecurity(CEnumerator.Objects.SECURITY, ((int)Security.Create_Checklist_Rule),
                CEnumerator.Masters.Security.Read, moBaton.msLoginName, false);
                if (res != CEnumerator.SecurityAccess.Allow)
                {
                    return eRetVal;
                }
                // A validation rule must name the event it validates on, and a null VALIDATE_EVENT
                // gives message 50. When RULE_TYPE is null this check is skipped.
                if (oCreateCheckListRule.checklistRuleHeader.RULE_TYPE != null)
                {
                    if (oCreateCheckListRule.checklistRuleHeader.RULE_TYPE == (int)Checklist.RuleType.ValidationRule)
                    {
                        if (oCreateCheckListRule.checklistRuleHeader.VALIDATE_EVENT == null)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, 50), "", -1, -1, "", 1, null, CEnumerator.MessageType.Information, null, CEnumerator.ReturnCode.Failed);
                            return eRetVal;
                        }
                    }
                }
                oDS = new DataSet();
                // CHECKLIST_ID and, further down, RULE_TYPE are read with .Value. They must hold
                // values, or the read throws and the catch reports message 1.
                CSQLManager.MakeParm(ref oDS, "CHECKLIST_ID", CEnumerator.DBManager.DataTypes.dtINTEGER, oCreateCheckListRule.checklistRuleHeader.CHECKLIST_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // The checklist must already exist in CHECKLIST_MASTER; otherwise message 14 is
                // added and Failed returned.
                if (oDB.GetRowCount("CHECKLIST_MASTER", "CHECKLIST_ID", oDS) < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, 14), "", -1, -1, "", 1, null, CEnumerator.MessageType.Information, null, CEnumerator.ReturnCode.Failed);
                    return eRetVal;
                }
                // A sorting rule must point at a positive RELATED_RULE_ID, so 0 or a negative id
                // gives message 25.
                if (oCreateCheckListRule.checklistRuleHeader.RULE_TYPE.Value == (int)Checklist.RuleType.SortingRule)
                {
                    if (oCreateCheckListRule.checklistRuleHeader.RELATED_RULE_ID.Value <= 0)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, 25), "", -1, -1, "", 1, null, CEnumerator.MessageType.Information, null, CEnumerator.ReturnCode.Failed);
                        return eRetVal;
                    }
                }
                oDS = new DataSet();
                CSQLManager.MakeParm(ref oDS, "CHECKLIST_ID", CEnumerator.DBManager.DataTypes.dtINTEGER, oCreateCheckListRule.checklistRuleHeader.CHECKLIST_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDS, "RULE_TYPE", CEnumerator.DBManager.DataTypes.dtINTEGER, oCreateCheckListRule.checklistRuleHeader.RULE_TYPE.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDS, "RULE_NAME", CEnumerator.DBManager.DataTypes.dtSTRING, oCreateCheckListRule.checklistRuleHeader.RULE_NAME, CEnumerator.DBManager.DBOperators.Equal);
                // Any existing row that matches the checklist id, rule type and rule name gives
                // message 45. The same name under another rule type or checklist does not count.
                if (oDB.GetRowCount("CHECKLIST_RULE_HEADER", "RULE_NAME", oDS) > 0)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, 45), "", -1, -1, "", 1, null, CEnumerator.MessageType.Information, null, CEnumerator.ReturnCode.Failed);
                    return eRetVal;
                }
                // Rule text is built and tested only when details are given. With no details,
                // validation ends with Success and RULE_TEXT keeps whatever the caller set.
                if (oCreateCheckListRule.checklistRuleDetails !=null && oCreateCheckListRule.checklistRuleDetails.Count > 0)
                { 
                    oDS = new DataSet();
                    dsRule = new DataSet();
                    dsRule = oUtility.GetSchemaRuleText();
                    oUtility.GetSchemaRuleText();
                    // The mapper fills a dataset, shaped by the rule-text schema, from the rule
                    // object. Table 1 is then given one row per key value below, before the
                    // dataset goes to GenerateRuleText.
                    oDS = oDataSetMapper.MakeDataSet(oCreateCheckListRule, dsRule);

                    //keep only the rule details that carry key values
                    var oCreateChecklistRuleDetails = oCreateCheckListRule.checklistRuleDetails.Where(x => x.PROPERTY_KEY_VALUE != null && x.PROPERTY_KEY_VALUE.Count > 0).ToList();
                    if(oCreateChecklistRuleDetails != null && oCreateChecklistRuleDetails.Count > 0)
                    {
                        for (int i = 0; i < oCreateChecklistRuleDetails.Count; i++)
                        {   
                            if((oCreateChecklistRuleDetails[i].PROPERTY_KEY_VALUE != null) && (oCreateChecklistRuleDetails[i].PROPERTY_KEY_VALUE.Count>0))
                            {
                                // Each key value becomes its own row keyed by the detail id. For
                                // example, a detail with RULE_DETAIL_ID 5 and key values "A" and
                                // "B" adds the rows (5, "A") and (5, "B").
                                for (int j = 0; j < oCreateChecklistRuleDetails[i].PROPERTY_KEY_VALUE.Count; j++)
                                {
                                    drow = oDS.Tables[1].NewRow();
                                    drow["CRITERIA_ID"] = oCreateChecklistRuleDetails[i].RULE_DETAIL_ID;
                                    drow["PROPERTY_KEY_VALUE"] = oCreateChecklistRuleDetails[i].PROPERTY_KEY_VALUE[j];
                                    oDS.Tables[1].Rows.Add(drow);
                                }
                            } 
                        }
                        // AcceptChanges marks the added rows as unchanged before the dataset is
                        // handed on.
                        oDS.AcceptChanges();
                    }
                    // GenerateRuleText fills srule_text with the SQL condition for the rule. A
                    // Failed result ends validation without adding a message here.
                    if (oUtility.GenerateRuleText(CEnumerator.Objects.CHECKLIST, oDS, ref srule_text, ref sRuleText, CEnumerator.Utilities.RuleType.SQLRule) == CEnumerator.ReturnCode.Failed)
                    {
                        return eRetVal;
                    }
                    // For contract rules the condition is appended as an extra AND clause to the
                    // contract constraint query, with single quotes swapped for the marker that
                    // this class also uses for stage rules. For example, NAME='X' becomes " AND
                    // NAME=*_NCS_SINGLE_QUOTES_*X*_NCS_SINGLE_QUOTES_*".
                    if (oCreateCheckListRule.checklistRuleHeader.OBJECT_TYPE == (int)Checklist.ObjectType.Contract)
                    {
                        CheckSQLConstraints = new List<string>();
                        CheckSQLConstraints.Add(" AND " + srule_text.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                        sConstraint = CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)SQLBank.Checklist.CHECK_SQL_CONSTRAINT_BY_CONTRACT, CheckSQLConstraints);
                    }
                    // Scale master rules take the same path with the scale master constraint
                    // query.
                    if (oCreateCheckListRule.checklistRuleHeader.OBJECT_TYPE == (int)Checklist.ObjectType.ScaleMaster)
                    {
                        CheckSQLConstraints = new List<string>();
                        CheckSQLConstraints.Add(" AND " + srule_text.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                        sConstraint = CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)SQLBank.Checklist.CHECK_SQL_CONSTRAINT_BY_SCALE_MASTER, CheckSQLConstraints);
                    }
                    DataSet oCheckchildDS = new DataSet();
                    // Running the constraint query tests the generated condition against the
                    // database. Any exception becomes message 31 and Failed, and RULE_TEXT is
                    // written to the header only when the query runs.
                    try
                    {
                        oCheckchildDS = oDB.GetData(sConstraint, false);
                        oCreateCheckListRule.checklistRuleHeader.RULE_TEXT = srule_text;
                    }
                    catch
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, 31), "", -1, -1, "", 1, null, CEnumerator.MessageType.Information, null, CEnumerator.ReturnCode.Failed);
                        return eRetVal;
                    }
                }
                eRetVal = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
                {
                // Any exception, such as a null header or a null value read with .Value, is
                // reported as message 1 with the exception text, and the method returns Failed.
                sParms = new List<string>();
                sParms.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, 1, sParms), "", -1, -1, "", 1, null, CEnumerator.MessageType.Information, null, CEnumerator.ReturnCode.Failed);

            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);
                oDiag = null;
                oDB = null;
                oDS = null;
                sParms = null;
                oUtility = null;
            }
            return eRetVal;
        }

        /// <summary>
        /// Creates the rule inside one database transaction and returns Success only after the
        /// commit succeeds. On success the new id is written into checklistRuleHeader.RULE_ID, and
        /// RULE_TEXT holds the text set by validation.
        /// </summary>
        public CEnumerator.ReturnCode CreateCheckListRule(Wrench_DataContract.Checklist.ChecklistRule oCreateCheckListRule)
        {
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Failed;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDB = null;
            DataSet oDS = null;
            string sQuery = string.Empty;
            string srule_text = string.Empty;
            List<string> sParms = null;
            List<Wrench_DataContract.Checklist.ChecklistRuleDetails> oChecklistRuleDetails = null;
            int iCreateCheckListRuleId = -1;
            int iCreateCheckListRuleDetailsId = -1;
            List<Wrench_DataContract.Utilities.SQL> olstSql = null;
            var oUtility = new CUtility(ref moBaton);
            var oDataSetMapper = new DataSetMapper();
            // ReturnCode tracks whether an open transaction still needs ending. It becomes Success
            // when Begin works and is set back to Failed just before commit, so the finally block
            // rolls back only when the method leaves after Begin without reaching the commit.
            ReturnCode ReturnCode = CEnumerator.ReturnCode.Failed;
            CTools oTools = new CTools(ref moBaton);
            try
            {
                try
                {
                    oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodStart);
                    oDB = new CDBManager(ref moBaton);
                    olstSql = new List<Wrench_DataContract.Utilities.SQL>();
                    if (oCreateCheckListRule == null)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Information, null, CEnumerator.ReturnCode.Failed);
                        return eRetVal;
                    }
                    // The transaction begins before validation and id allocation. Every early
                    // return below, including a failed validation, therefore leaves ReturnCode at
                    // Success, and finally rolls the transaction back.
                    ReturnCode = oDB.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Begin);
                    if (ReturnCode == CEnumerator.ReturnCode.Failed)
                        return CEnumerator.ReturnCode.Failed;

                    // Validation also writes the generated rule text into the header, which the
                    // RULE_TEXT parameter below reads, so it must run before the header insert is
                    // built.
                    if (ValidateCreateCheckListRule(oCreateCheckListRule) == CEnumerator.ReturnCode.Failed)
                    {
                        return eRetVal;
                    }
                    // GetNextId supplies the new rule id. The header, every detail row and every
                    // filter share it.
                    iCreateCheckListRuleId = GetNextId(CEnumerator.Checklist.Identifiers.RULE_ID, 1);
                    oDS = new DataSet();
                    CSQLManager.MakeParm(ref oDS, "RULE_ID", CEnumerator.DBManager.DataTypes.dtINTEGER, iCreateCheckListRuleId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDS, "RULE_NAME", CEnumerator.DBManager.DataTypes.dtSTRING, oCreateCheckListRule.checklistRuleHeader.RULE_NAME.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDS, "RULE_TYPE", CEnumerator.DBManager.DataTypes.dtINTEGER, oCreateCheckListRule.checklistRuleHeader.RULE_TYPE.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDS, "CHECKLIST_ID", CEnumerator.DBManager.DataTypes.dtINTEGER, oCreateCheckListRule.checklistRuleHeader.CHECKLIST_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    // Optional columns are added only when they carry a value, so an empty
                    // RULE_TEXT, or a null RECURRING_TYPE or RELATED_RULE_ID, is left out of the
                    // statement.
                    if (!string.IsNullOrEmpty(oCreateCheckListRule.checklistRuleHeader.RULE_TEXT))
                    {
                        CSQLManager.MakeParm(ref oDS, "RULE_TEXT", CEnumerator.DBManager.DataTypes.dtSTRING, oCreateCheckListRule.checklistRuleHeader.RULE_TEXT.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    }
                    if (oCreateCheckListRule.checklistRuleHeader.RECURRING_TYPE != null)
                        CSQLManager.MakeParm(ref oDS, "RECURRING_TYPE", CEnumerator.DBManager.DataTypes.dtINTEGER, oCreateCheckListRule.checklistRuleHeader.RECURRING_TYPE.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                    CSQLManager.MakeParm(ref oDS, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.dtINTEGER, oCreateCheckListRule.checklistRuleHeader.OBJECT_TYPE.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    // VALIDATE_EVENT is stored only when positive; a value of 0 is left out just
                    // like a null.
                    if (oCreateCheckListRule.checklistRuleHeader.VALIDATE_EVENT != null)
                    {
                        if (oCreateCheckListRule.checklistRuleHeader.VALIDATE_EVENT > 0)
                        {
                            CSQLManager.MakeParm(ref oDS, "VALIDATE_EVENT", CEnumerator.DBManager.DataTypes.dtINTEGER, oCreateCheckListRule.checklistRuleHeader.VALIDATE_EVENT.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        }
                    }
                    if (oCreateCheckListRule.checklistRuleHeader.RELATED_RULE_ID != null)
                        CSQLManager.MakeParm(ref oDS, "RELATED_RULE_ID", CEnumerator.DBManager.DataTypes.dtINTEGER, oCreateCheckListRule.checklistRuleHeader.RELATED_RULE_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    // The header statement is built from the parameter set and only queued here.
                    // Nothing is written until ExecuteSQL runs the whole batch.
                    sQuery = CSQLManager.GetSQL("CHECKLIST_RULE_HEADER", oDS);
                    olstSql.Add(new Wrench_DataContract.Utilities.SQL() {Query = sQuery });

                    if (oCreateCheckListRule.checklistRuleDetails != null && oCreateCheckListRule.checklistRuleDetails.Count > 0)
                    {
                        // Only details with OPERATION_ID 8 are inserted, and any others in the
                        // list are ignored here. Each inserted detail takes its own RULE_DETAIL_ID
                        // from GetNextId and points back to the new rule id.
                        oChecklistRuleDetails = oCreateCheckListRule.checklistRuleDetails.Where(x => x.OPERATION_ID == 8).ToList();
                        if (oChecklistRuleDetails != null && oChecklistRuleDetails.Count > 0)
                        {
                            for (int i = 0; i < oChecklistRuleDetails.Count; i++)
                            {
                                iCreateCheckListRuleDetailsId = GetNextId(CEnumerator.Checklist.Identifiers.RULE_DETAIL_ID, 1);
                                oDS = new DataSet();
                                CSQLManager.MakeParm(ref oDS, "RULE_DETAIL_ID", CEnumerator.DBManager.DataTypes.dtINTEGER, iCreateCheckListRuleDetailsId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                CSQLManager.MakeParm(ref oDS, "RULE_ID", CEnumerator.DBManager.DataTypes.dtINTEGER, iCreateCheckListRuleId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                // PROPERTY_ID, OPERATOR and PROPERTY_TYPE are read with .Value and
                                // must hold values. A null throws, the catch reports message 1,
                                // and finally rolls the transaction back.
                                CSQLManager.MakeParm(ref oDS, "PROPERTY_ID", CEnumerator.DBManager.DataTypes.dtINTEGER, oChecklistRuleDetails[i].PROPERTY_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                CSQLManager.MakeParm(ref oDS, "OPERATOR", CEnumerator.DBManager.DataTypes.dtINTEGER, oChecklistRuleDetails[i].OPERATOR.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                CSQLManager.MakeParm(ref oDS, "PROPERTY_VALUE", CEnumerator.DBManager.DataTypes.dtSTRING, oChecklistRuleDetails[i].PROPERTY_VALUE, CEnumerator.DBManager.DBOperators.Equal);
                                // Key values are stored as one comma-joined string, so "A" and "B"
                                // become "A,B". A detail with none leaves the column out.
                                if (oChecklistRuleDetails[i].PROPERTY_KEY_VALUE != null && oChecklistRuleDetails[i].PROPERTY_KEY_VALUE.Count>0)
                                {
                                    CSQLManager.MakeParm(ref oDS, "PROPERTY_KEY_VALUE", CEnumerator.DBManager.DataTypes.dtSTRING, string.Join(",", oChecklistRuleDetails[i].PROPERTY_KEY_VALUE), CEnumerator.DBManager.DBOperators.Equal);
                                }
                                CSQLManager.MakeParm(ref oDS, "PROPERTY_TYPE", CEnumerator.DBManager.DataTypes.dtINTEGER, oChecklistRuleDetails[i].PROPERTY_TYPE.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                if (!string.IsNullOrEmpty(oChecklistRuleDetails[i].CONDITION1))
                                {
                                    CSQLManager.MakeParm(ref oDS, "CONDITION1", CEnumerator.DBManager.DataTypes.dtSTRING, oChecklistRuleDetails[i].CONDITION1.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                }
                                if (!string.IsNullOrEmpty(oChecklistRuleDetails[i].CONDITION2))
                                {
                                    CSQLManager.MakeParm(ref oDS, "CONDITION2", CEnumerator.DBManager.DataTypes.dtSTRING, oChecklistRuleDetails[i].CONDITION2.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                }
                                if (!string.IsNullOrEmpty(oChecklistRuleDetails[i].CONDITION3))
                                {
                                    CSQLManager.MakeParm(ref oDS, "CONDITION3", CEnumerator.DBManager.DataTypes.dtSTRING, oChecklistRuleDetails[i].CONDITION3.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                }
                                if (oChecklistRuleDetails[i].SL_NO != null)
                                    CSQLManager.MakeParm(ref oDS, "SL_NO", CEnumerator.DBManager.DataTypes.dtINTEGER, oChecklistRuleDetails[i].SL_NO.ToString(), CEnumerator.DBManager.DBOperators.Equal);


                                sQuery = CSQLManager.GetSQL("CHECKLIST_RULE_DETAILS", oDS);
                                olstSql.Add(new Wrench_DataContract.Utilities.SQL() {Query = sQuery });
                            }
                        }
                    }
                    // The header and all detail statements go to the database in one ExecuteSQL
                    // call. Any result other than Success returns Failed, and finally rolls back
                    // the transaction.
                    if (oDB.ExecuteSQL(olstSql) != CEnumerator.ReturnCode.Success)
                    {
                        return eRetVal;
                    }                   
                    // Filters are written one at a time after the header and details, each tied to
                    // the new rule id. The first filter that fails returns Failed, and the
                    // rollback in finally also undoes the header and details.
                    if (oCreateCheckListRule.checklistRuleFilter != null && oCreateCheckListRule.checklistRuleFilter.Count > 0)
                    {
                        for (int i = 0; i < oCreateCheckListRule.checklistRuleFilter.Count; i++)
                        {
                            if (ManageChecklistRuleFilter(new Wrench_DataContract.Checklist.ChecklistRuleFilter()
                            {                               
                                CHECKLIST_ITEM_ID=oCreateCheckListRule.checklistRuleFilter[i].CHECKLIST_ITEM_ID,
                                INHERITED_FROM_ITEM_ID = oCreateCheckListRule.checklistRuleFilter[i].INHERITED_FROM_ITEM_ID,
                                RULE_DETAIL_FILTER_ID= oCreateCheckListRule.checklistRuleFilter[i].RULE_DETAIL_FILTER_ID,
                                RULE_ID= iCreateCheckListRuleId,
                                OPERATION_ID = oCreateCheckListRule.checklistRuleFilter[i].OPERATION_ID
                            }) != CEnumerator.ReturnCode.Success)
                            {
                                return CEnumerator.ReturnCode.Failed;
                            }
                        }
                    }   
                    eRetVal = CEnumerator.ReturnCode.Success;
                    // The new rule id is handed back to the caller through the argument.
                    oCreateCheckListRule.checklistRuleHeader.RULE_ID= iCreateCheckListRuleId;
                    if (eRetVal == CEnumerator.ReturnCode.Success)
                    {

                        // ReturnCode is reset before the commit, so the finally block makes no
                        // rollback after a commit attempt. A failed commit is logged and returns
                        // Failed.
                        if (ReturnCode == CEnumerator.ReturnCode.Success)
                        {
                            ReturnCode = CEnumerator.ReturnCode.Failed;
                            if (oDB.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.Success)
                            {
                                oTools.TransactionErrorLogger("Method Name : CreateCheckListRule" + "\t" + " Transaction Commit Failed");
                                return CEnumerator.ReturnCode.Failed;
                            }
                        }
                    }
                    else
                    {
                        if (ReturnCode == CEnumerator.ReturnCode.Success)
                        {
                            ReturnCode = CEnumerator.ReturnCode.Failed;
                            if (oDB.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.Success)
                            {
                                oTools.TransactionErrorLogger("Method Name : CreateCheckListRule" + "\t" + " Transaction Rollback Failed");
                                return CEnumerator.ReturnCode.Failed;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception anywhere in the body is reported as message 1 with its text and
                    // not rethrown. The method then returns Failed for any throw before the rule
                    // id is written back.
                    sParms = new List<string>();
                    sParms.Add(ex.Message);
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, 1, sParms), "", -1, -1, "", 1, null, CEnumerator.MessageType.Information, null, CEnumerator.ReturnCode.Failed);

                }
            }
            finally
            {
                // ReturnCode is still Success here only when the method left after Begin without
                // reaching the commit, by an early return or by an exception caught above. That
                // transaction is rolled back, and a failed rollback is only logged.
                if (ReturnCode == CEnumerator.ReturnCode.Success)
                {
                    if (oDB.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.Success)
                    {
                        oTools.TransactionErrorLogger("Method Name : CreateCheckListRule" + "\t" + " Transaction Rollback Failed");
                    }
                }

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);
                oDiag = null;
                oDB = null;
                oDS = null;
                sParms = null;
            }
            return eRetVal;
        }
    }
}
