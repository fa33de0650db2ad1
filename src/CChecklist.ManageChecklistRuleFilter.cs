/*
 * Validates and applies one change to a checklist rule filter, the link between a rule and a
 * checklist item. ManageChecklistRuleFilter first runs ValidateManageChecklistRuleFilter, which
 * checks the input, update rights, that the rule exists and has the line-item type, and, for a
 * create, that the referenced items exist. A delete then removes the matching link. A create
 * inserts a new one only when none exists for that rule and item. Both methods report problems
 * through moBaton.Messages and return Failure, and an exception in either is caught and turned
 * into a generic error message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Checklist;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using Checklist = Wrench_Shared.CEnumerator.Checklist;
using SQL = Wrench_DataContract.Utilities.SQL;

namespace PelvaNix
{
    public partial class CChecklist
    {
        #region "Helper Methods"

        /// <summary>
        /// Returns Success only if every check passes in order; any failed check adds its error
        /// message, if it has one, and returns the still-Failure code at once.
        /// </summary>
        private CEnumerator.ReturnCode ValidateManageChecklistRuleFilter(ChecklistRuleFilter oChecklistRuleFilter)
        {
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            // The diagnostics object is created before the try so the finally block can always log
            // the exit trace, including after early returns.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            DataSet oDs = null;
            DataSet dsData = null;
            string lsSQL = string.Empty;
            List<string> oErrorMessage = null;
            List<string> loFilter = null;
            List<SQL> oSQL = null;
            int lnRuleType = -1;

            try
            {

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entrance);
                oDBManager = new CDBManager(ref moBaton);
                // The null check must come before any property access below, which would otherwise
                // throw and end up as a generic error instead of INVALID_PARAMETERS.
                if (oChecklistRuleFilter == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CHECKLIST, (int)Checklist.Messages.INVALID_PARAMETERS, null), "",
                              -1, -1, "", 1, null, CEnumerator.MessageType.Error, null,
                              CEnumerator.ReturnCode.Failure, null);
                    return eReturnCode;
                }

                // The caller needs Update access on the Finance security object for financial
                // codes; when access is not Allowed, Failure is returned without a message being
                // added here.
                var goSecurity = new CSecurity(ref moBaton);
                if (goSecurity.CheckSecurity(CEnumerator.Objects.Finance, (int)Masters.Security.FinancialCodes,
              CEnumerator.Masters.Security.Update, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Allowed)
                {
                    return eReturnCode;
                }

                // RULE_ID is required for every operation because the rule lookup below and both
                // branches in ManageChecklistRuleFilter read RULE_ID.Value.
                if (!oChecklistRuleFilter.RULE_ID.HasValue)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CHECKLIST, (int)Checklist.Messages.INVALID_RULE_ID, null), "",
                              -1, -1, "", 1, null, CEnumerator.MessageType.Error, null,
                              CEnumerator.ReturnCode.Failure, null);
                    return eReturnCode;
                }

                // The rule id is passed as the single parameter of the
                // GET_CHECKLIST_RULE_BY_RULE_ID query.
                loFilter = new List<string>();
                loFilter.Add(oChecklistRuleFilter.RULE_ID.Value.ToString());
                lsSQL = CSQLManager.GetSQL(Modules.CHECKLIST, (int)Checklist.SQL.GET_CHECKLIST_RULE_BY_RULE_ID);
                oSQL = new List<SQL>();
                oSQL.Add(new SQL
                {
                    Query = lsSQL,
                    Parameter = loFilter
                });
                oDs = oDBManager.GetData(oSQL);
                // A null result, a result with no tables, or an empty first table all count as a
                // missing rule.
                if (oDs == null || oDs.Tables.Count < 1 || oDs.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CHECKLIST, (int)Checklist.Messages.RULE_NOT_FOUND, null), "",
                              -1, -1, "", 1, null, CEnumerator.MessageType.Error, null,
                              CEnumerator.ReturnCode.Failure, null);
                    return eReturnCode;
                }

                // If RULE_TYPE is empty or not numeric, TryParse sets lnRuleType to 0, so such a
                // rule passes only when LineItem equals 0.
                int.TryParse(oDs.Tables[0].Rows[0]["RULE_TYPE"].ToString(), out lnRuleType);

                // Only line-item rules can have item filters; any other rule type is rejected for
                // every operation.
                if (lnRuleType != (int)Checklist.RuleType.LineItem)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CHECKLIST, (int)Checklist.Messages.RULE_TYPE_INVALID, null), "",
                              -1, -1, "", 1, null, CEnumerator.MessageType.Error, null,
                              CEnumerator.ReturnCode.Failure, null);
                    return eReturnCode;
                }

                // Item existence is checked only for creates; a delete goes straight to the
                // removal without confirming that the item exists.
                if (oChecklistRuleFilter.OPERATION_ID == (int)Checklist.Operations.Create)
                {
                    dsData = new DataSet();
                    CSQLManager.MakeParm(ref dsData, "CHECKLIST_ITEM_ID", DBManager.DataTypes.BigInt, oChecklistRuleFilter.CHECKLIST_ITEM_ID.Value.ToString(), DBManager.DBOperators.Equal);
                    // Zero rows in CHECKLIST_ITEM_DETAILS for the target item means the filter
                    // would point at a missing item.
                    if (oDBManager.GetRowCount("CHECKLIST_ITEM_DETAILS", "CHECKLIST_ITEM_ID", dsData) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CHECKLIST, (int)Checklist.Messages.CHECKLIST_ITEM_NOT_FOUND, null), "",
                              -1, -1, "", 1, null, CEnumerator.MessageType.Error, null,
                              CEnumerator.ReturnCode.Failure, null);
                        return eReturnCode;
                    }

                    // The inherited-from item is optional; a null or non-positive value skips this
                    // check, and ManageChecklistRuleFilter also leaves the column out of the
                    // insert in that case.
                    if (oChecklistRuleFilter.INHERITED_FROM_ITEM_ID != null && oChecklistRuleFilter.INHERITED_FROM_ITEM_ID > 0)
                    {
                        dsData = new DataSet();
                        CSQLManager.MakeParm(ref dsData, "CHECKLIST_ITEM_ID", DBManager.DataTypes.BigInt, oChecklistRuleFilter.INHERITED_FROM_ITEM_ID.Value.ToString(), DBManager.DBOperators.Equal);
                        if (oDBManager.GetRowCount("CHECKLIST_ITEM_DETAILS", "CHECKLIST_ITEM_ID", dsData) < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CHECKLIST, (int)Checklist.Messages.CHECKLIST_ITEM_DETAILS_NOT_FOUND, null), "",
                                  -1, -1, "", 1, null, CEnumerator.MessageType.Error, null,
                                  CEnumerator.ReturnCode.Failure, null);
                            return eReturnCode;
                        }
                    }
                }

                // Success is set only after every check has passed; any return above leaves
                // Failure.
                eReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception oException)
            {
                // The exception text is passed as the argument of the generic message, and
                // eReturnCode stays Failure.
                oErrorMessage = new List<string>();
                oErrorMessage.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CHECKLIST, (int)Checklist.Messages.GENERIC_ERROR_MESSAGE, oErrorMessage), "",
                              -1, -1, "", 1, null, CEnumerator.MessageType.Error, null,
                              CEnumerator.ReturnCode.Failure, null);
            }
            finally
            {
                // Runs after early returns as well, so every entry trace has a matching exit
                // trace.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                oDs = null;
                dsData = null;
                lsSQL = string.Empty;
                oErrorMessage = null;
                loFilter = null;
                oSQL = null;
            }
            return eReturnCode;
        }
        #endregion

        #region "Public Methods"
        /// <summary>
        /// Returns Success for a completed delete, a create that inserted or found an existing
        /// link, or an operation id that is neither Create nor Delete, which passes validation and
        /// changes nothing.
        /// </summary>
        public CEnumerator.ReturnCode ManageChecklistRuleFilter(ChecklistRuleFilter oChecklistRuleFilter)
        {
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            DataSet oDs = null;
            string lsSQL = string.Empty;
            List<string> oErrorMessage = null;
            List<string> loFilter = null;
            List<SQL> oSQL = null;
            List<string> moSQL = null;
            long lnFilterId = -1;
            try
            {

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entrance);
                oDBManager = new CDBManager(ref moBaton);
                // Checked here as well as in validation, so a null argument gets
                // INVALID_PARAMETERS before anything else runs.
                if (oChecklistRuleFilter == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CHECKLIST, (int)Checklist.Messages.INVALID_PARAMETERS, null), "",
                              -1, -1, "", 1, null, CEnumerator.MessageType.Error, null,
                              CEnumerator.ReturnCode.Failure, null);
                    return eReturnCode;
                }

                // Validation adds its own messages, so only the Failure code is passed on here.
                if (ValidateManageChecklistRuleFilter(oChecklistRuleFilter) == CEnumerator.ReturnCode.Failure)
                {
                    return eReturnCode;
                }

                if (oChecklistRuleFilter.OPERATION_ID == (int)Checklist.Operations.Delete)
                {
                    moSQL = new List<string>();
                    loFilter = new List<string>();
                    // RULE_ID comes before CHECKLIST_ITEM_ID in the filter list; the order must
                    // match the parameters of the DELETE_CHECKLIST_RULE_FILTER statement.
                    loFilter.Add(oChecklistRuleFilter.RULE_ID.Value.ToString());
                    loFilter.Add(oChecklistRuleFilter.CHECKLIST_ITEM_ID.Value.ToString());
                    moSQL.Add(CSQLManager.GetSQL(Modules.CHECKLIST, (int)Checklist.SQL.DELETE_CHECKLIST_RULE_FILTER, loFilter));
                    if (oDBManager.ExecuteSQL(moSQL) == CEnumerator.ReturnCode.Failure)
                    {
                        return eReturnCode;
                    }

                }
                // The separate if lets a create follow the delete check; both branches cannot run
                // for one operation id.
                if (oChecklistRuleFilter.OPERATION_ID == (int)Checklist.Operations.Create)
                {
                    oDs = new DataSet();
                    CSQLManager.MakeParm(ref oDs, "RULE_ID", DBManager.DataTypes.BigInt, oChecklistRuleFilter.RULE_ID.Value.ToString(), DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDs, "CHECKLIST_ITEM_ID", DBManager.DataTypes.BigInt, oChecklistRuleFilter.CHECKLIST_ITEM_ID.Value.ToString(), DBManager.DBOperators.Equal);
                    // The count uses both RULE_ID and CHECKLIST_ITEM_ID parameters; a result of
                    // one or more means the link already exists and no new row is made.
                    if (oDBManager.GetRowCount("CHECKLIST_RULE_FILTER", "CHECKLIST_ITEM_ID", oDs) < 1)
                    {
                        // A new id is requested only when an insert will happen, so a duplicate
                        // create does not use up an id.
                        lnFilterId = GetNextId(Checklist.Identifiers.CHECKLIST_RULE_FILTER, 1);
                        oDs = new DataSet();
                        CSQLManager.MakeParm(ref oDs, "RULE_FILTER_ID", DBManager.DataTypes.BigInt, lnFilterId.ToString(), DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oDs, "CHECKLIST_ITEM_ID", DBManager.DataTypes.BigInt, oChecklistRuleFilter.CHECKLIST_ITEM_ID.Value.ToString(), DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oDs, "RULE_ID", DBManager.DataTypes.BigInt, oChecklistRuleFilter.RULE_ID.Value.ToString(), DBManager.DBOperators.Equal);
                        // The inherited-from column is added only for a positive value, matching
                        // the optional check in validation.
                        if (oChecklistRuleFilter.INHERITED_FROM_ITEM_ID != null && oChecklistRuleFilter.INHERITED_FROM_ITEM_ID > 0)
                        {
                            CSQLManager.MakeParm(ref oDs, "INHERITED_FROM_ITEM_ID", DBManager.DataTypes.BigInt, oChecklistRuleFilter.INHERITED_FROM_ITEM_ID.Value.ToString(), DBManager.DBOperators.Equal);
                        }
                        oSQL = new List<SQL>();
                        // The statement is built from the table name and the parameter set that
                        // holds the new row's columns.
                        lsSQL = CSQLManager.GetSQL("CHECKLIST_RULE_FILTER", oDs);
                        oSQL.Add(new SQL { Query = lsSQL });
                    }
                    // oSQL is still null when the link already exists, so the null test makes a
                    // duplicate create a successful no-op.
                    if (oSQL != null && oDBManager.ExecuteSQL(oSQL) == CEnumerator.ReturnCode.Failure)
                    {
                        return eReturnCode;
                    }
                }

                // Reached after a successful delete, a completed or skipped insert, or when
                // neither operation applied.
                eReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception oException)
            {
                // The exception message becomes the argument of the generic error, and the method
                // returns Failure.
                oErrorMessage = new List<string>();
                oErrorMessage.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CHECKLIST, (int)Checklist.Messages.GENERIC_ERROR_MESSAGE, oErrorMessage), "",
                              -1, -1, "", 1, null, CEnumerator.MessageType.Error, null,
                              CEnumerator.ReturnCode.Failure, null);
            }
            finally
            {
                // The exit trace is written here so it follows both early returns and caught
                // exceptions.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                oDs = null;
                oErrorMessage = null;
                loFilter = null;
                oSQL = null;
                moSQL = null;
            }
            return eReturnCode;
        }
        #endregion
    }
}
