/*
 * ManagePersonalFolderRule turns the rules of one PersonalFolder into a single list of SQL
 * statements and runs them with one ExecuteSQL call. It first validates the input, unless the
 * header's SKIP_VALIDATION is 1. It then sorts the rules by OPERATION_ID and adds statements in a
 * fixed order: deletes, then adds, then modifies, then one update of the folder's RULE_INTERNAL
 * text. Statement text comes from CSQLManager, either by statement id with a positional parameter
 * list or from a DataSet of column parameters built with MakeParm. The moBaton field is shared
 * with the diagnostics, database and tools helpers and collects user messages on failure.
 * CustomCriteriaSQLUsage only fetches a fixed set of statement texts by id and keeps none of them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Wrench_DataContract;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_DataContract.PersonalFolder;
namespace PelvaNix
{
    public partial class CPersonalFolder
    {
        /// <summary>
        /// Returns SUCCESS only when at least one statement was built and ExecuteSQL reports
        /// SUCCESS; every other path returns UNKNOWN. bExtentToChild is only passed on to
        /// ValidateMangePersonalFolderRule and does not change the SQL built here.
        /// </summary>
        public CEnumerator.ReturnCode ManagePersonalFolderRule(PersonalFolder oManagePersonalFolderRule, bool bExtentToChild = false)
        {
            // Starts as UNKNOWN and is changed only after a successful execute, so each early
            // return and the catch block report UNKNOWN.
            CEnumerator.ReturnCode nReturnCode = CEnumerator.ReturnCode.UNKNOWN;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDbManager = null;
            CTools oTools = null;
            List<string> oParams = null;
            List<string> oSqlList = null;
            List<string> oSqlNonPFDetailsList = null;
            DataSet oMiscDs = null;
            string sSetStatement = string.Empty;
            List<PersonalFolderRule> lstCustomCriteria = null;
            List<PersonalFolderRule> lstpersonalFolderRule = null;
            List<PersonalFolderRule> lstDeleteCustomCriteria = null;
            int nMaxSerialNumber = -1;
            int nNextId = -1;
            bool bSkipValidation = false;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTERED);
                oDbManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                oSqlList = new List<string>();
                // A null folder adds message 2 and returns at once. The finally block still runs,
                // so the exit diagnosis is still logged.
                if (oManagePersonalFolderRule == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(intModule: CEnumerator.Modules.PERSONAL_FOLDERS, i: 2));
                    return nReturnCode;
                }
                // SKIP_VALIDATION is nullable. Only the value 1 skips validation; null, 0 or any
                // other value runs it.
                if (oManagePersonalFolderRule.personalFolderHeader.SKIP_VALIDATION != null && oManagePersonalFolderRule.personalFolderHeader.SKIP_VALIDATION == 1)
                {
                    bSkipValidation = true;
                }
                // Only an UNKNOWN result from validation stops the method. Any other return code
                // lets it go on, and validation is expected to add its own messages.
                if (!bSkipValidation && ValidateMangePersonalFolderRule(oManagePersonalFolderRule, bExtentToChild) == CEnumerator.ReturnCode.UNKNOWN)
                {
                    return nReturnCode;
                }
                // When the rule list is null or empty, no statement is built. That includes the
                // RULE_INTERNAL update, which sits inside this block, so the method returns
                // UNKNOWN without touching the database.
                if (oManagePersonalFolderRule.personalFolderRules!=null && oManagePersonalFolderRule.personalFolderRules.Count > 0)
                {
                    //Prepare the SQL for Deleting the PF Custom Criteria
                    lstDeleteCustomCriteria = new List<PersonalFolderRule>();
                    // Rules are split by OPERATION_ID. A rule whose id matches none of DELETE, ADD
                    // or MODIFY produces no SQL. A rule appears in only one group because each
                    // group filters on a single value.
                    lstDeleteCustomCriteria = oManagePersonalFolderRule.personalFolderRules.Where(x => x.OPERATION_ID == (int)PF_OPERATION.DELETE).ToList();
                    if (lstDeleteCustomCriteria != null && lstDeleteCustomCriteria.Count > 0)
                    {
                        for (int i = 0; i < lstDeleteCustomCriteria.Count; i++)
                        {
                            oParams = new List<string>();
                            // Each delete statement is keyed only by the rule's PF_CRITERIA_ID. A
                            // fresh parameter list is made for every statement.
                            oParams.Add(lstDeleteCustomCriteria[i].PF_CRITERIA_ID.ToString());
                            oSqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDERS, CEnumerator.PersonalFolder.SqlId.DELETE_PF_CRITERIA, oParams));
                        }
                    }

                   

                    //Prepare the SQL For Adding the PF Custom Criteria
                    lstCustomCriteria = new List<PersonalFolderRule>();
                    lstCustomCriteria = oManagePersonalFolderRule.personalFolderRules.Where(x => x.OPERATION_ID == (int)PF_OPERATION.ADD).ToList();
                    if (lstCustomCriteria != null && lstCustomCriteria.Count > 0)
                    {
                        //Retrieving the Last Serial number
                        oParams = new List<string>();
                        oParams.Add(oManagePersonalFolderRule.personalFolderHeader.FOLDER_ID.ToString());
                        oMiscDs = new DataSet();
                        oMiscDs = oDbManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDERS, CEnumerator.PersonalFolder.SqlId.GET_LAST_SERIAL_NUMBER_PF_CRITERIA, oParams));
                        if (oMiscDs != null && oMiscDs.Tables.Count > 0 && oMiscDs.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(oMiscDs.Tables[0].Rows[0]["SL_NO"].ToString(), out nMaxSerialNumber);
                        }

                        //Generating the SQL to add the PF Custom Criteria
                        for (int i = 0; i < lstCustomCriteria.Count; i++)
                        {
                            // Each new criterion gets its own PF_CRITERIA_ID from GetNextId, one
                            // call per rule, before its parameters are built.
                            nNextId = GetNextId(CEnumerator.PersonalFolder.Identifiers.PF_CRITERIA_ID);
                            nMaxSerialNumber++;
                            // A fresh DataSet per rule keeps one rule's column parameters out of
                            // the next rule's statement.
                            oMiscDs = new DataSet();

                            // PF_CRITERIA_ID, FOLDER_ID, PROPERTY_ID, PROPERTY_TYPE and OPERATOR
                            // are always set. SL_NO, PROPERTY_VALUE, CONDITION1 to CONDITION3 and
                            // PROPERTY_KEY_VALUE are left out of the statement when they are null,
                            // or empty for strings and lists.
                            CSQLManager.MakeParm(ref oMiscDs, PERSONAL_FOLDER_CRITERIA.PF_CRITERIA_ID, CEnumerator.DBManager.DataTypes.LONG, nNextId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            CSQLManager.MakeParm(ref oMiscDs, PERSONAL_FOLDER_CRITERIA.FOLDER_ID, CEnumerator.DBManager.DataTypes.LONG, oManagePersonalFolderRule.personalFolderHeader.FOLDER_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            if (lstCustomCriteria[i].SL_NO != null)
                            {
                                CSQLManager.MakeParm(ref oMiscDs, PERSONAL_FOLDER_CRITERIA.SL_NO, CEnumerator.DBManager.DataTypes.LONG, lstCustomCriteria[i].SL_NO.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            }
                            CSQLManager.MakeParm(ref oMiscDs, PERSONAL_FOLDER_CRITERIA.PROPERTY_ID, CEnumerator.DBManager.DataTypes.LONG, lstCustomCriteria[i].PROPERTY_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            CSQLManager.MakeParm(ref oMiscDs, PERSONAL_FOLDER_CRITERIA.PROPERTY_TYPE, CEnumerator.DBManager.DataTypes.LONG, lstCustomCriteria[i].PROPERTY_TYPE.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            // On the add path an empty string counts as absent and the column is
                            // left out. The modify path below skips only null, so an empty string
                            // there is written.
                            if (!string.IsNullOrEmpty(lstCustomCriteria[i].PROPERTY_VALUE))
                            {
                                CSQLManager.MakeParm(ref oMiscDs, PERSONAL_FOLDER_CRITERIA.PROPERTY_VALUE, CEnumerator.DBManager.DataTypes.STRING, lstCustomCriteria[i].PROPERTY_VALUE, CEnumerator.DBManager.DBOperators.EQUAL);
                            }
                            CSQLManager.MakeParm(ref oMiscDs, PERSONAL_FOLDER_CRITERIA.OPERATOR, CEnumerator.DBManager.DataTypes.LONG, lstCustomCriteria[i].OPERATOR.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            if (!string.IsNullOrEmpty(lstCustomCriteria[i].CONDITION1))
                            {
                                CSQLManager.MakeParm(ref oMiscDs, PERSONAL_FOLDER_CRITERIA.CONDITION1, CEnumerator.DBManager.DataTypes.STRING, lstCustomCriteria[i].CONDITION1.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            }
                            if (!string.IsNullOrEmpty(lstCustomCriteria[i].CONDITION2))
                            {
                                CSQLManager.MakeParm(ref oMiscDs, PERSONAL_FOLDER_CRITERIA.CONDITION2, CEnumerator.DBManager.DataTypes.STRING, lstCustomCriteria[i].CONDITION2.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            }
                            if (!string.IsNullOrEmpty(lstCustomCriteria[i].CONDITION3))
                            {
                                CSQLManager.MakeParm(ref oMiscDs, PERSONAL_FOLDER_CRITERIA.CONDITION3, CEnumerator.DBManager.DataTypes.STRING, lstCustomCriteria[i].CONDITION3.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            }
                            if (lstCustomCriteria[i].PROPERTY_KEY_VALUE != null && lstCustomCriteria[i].PROPERTY_KEY_VALUE.Count>0)
                            {
                                // The key values are stored as one comma-joined string. For
                                // example, a list of "7" and "9" becomes "7,9". An empty list is
                                // treated like null and the column is omitted.
                                CSQLManager.MakeParm(ref oMiscDs, PERSONAL_FOLDER_CRITERIA.PROPERTY_KEY_VALUE, CEnumerator.DBManager.DataTypes.STRING, string.Join(",", lstCustomCriteria[i].PROPERTY_KEY_VALUE), CEnumerator.DBManager.DBOperators.EQUAL);
                            }
                            // The statement is built for the PERSONAL_FOLDER_CRITERIA table from
                            // the columns collected in oMiscDs.
                            oSqlList.Add(CSQLManager.GetSQL("PERSONAL_FOLDER_CRITERIA", oMiscDs));
                        }
                    }

                    //Prepare the SQL For Updating the PF Custom Criteria
                    lstpersonalFolderRule = new List<PersonalFolderRule>();
                    lstpersonalFolderRule = oManagePersonalFolderRule.personalFolderRules.Where(x => x.OPERATION_ID == (int)PF_OPERATION.MODIFY).ToList();
                    if (lstpersonalFolderRule != null && lstpersonalFolderRule.Count > 0)
                    {
                        // Modify rules build a partial update. Only properties that are not null
                        // become columns in the SET clause, so omitted properties keep their
                        // stored values.
                        for (int i = 0; i < lstpersonalFolderRule.Count; i++)
                        {
                            oMiscDs = new DataSet();
                            // On this path a non-null empty string is still added, which sets the
                            // column to an empty value.
                            if (lstpersonalFolderRule[i].CONDITION1 != null)
                            {
                                CSQLManager.MakeParm(ref oMiscDs, PERSONAL_FOLDER_CRITERIA.CONDITION1, CEnumerator.DBManager.DataTypes.STRING, lstpersonalFolderRule[i].CONDITION1.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                            }
                            if (lstpersonalFolderRule[i].CONDITION2 != null)
                            {
                                CSQLManager.MakeParm(ref oMiscDs, PERSONAL_FOLDER_CRITERIA.CONDITION2, CEnumerator.DBManager.DataTypes.STRING, lstpersonalFolderRule[i].CONDITION2.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            }
                            if (lstpersonalFolderRule[i].CONDITION3 != null)
                            {
                                CSQLManager.MakeParm(ref oMiscDs, PERSONAL_FOLDER_CRITERIA.CONDITION3, CEnumerator.DBManager.DataTypes.STRING, lstpersonalFolderRule[i].CONDITION3.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            }
                            if (lstpersonalFolderRule[i].OPERATOR != null)
                            {
                                CSQLManager.MakeParm(ref oMiscDs, PERSONAL_FOLDER_CRITERIA.OPERATOR, CEnumerator.DBManager.DataTypes.LONG, lstpersonalFolderRule[i].OPERATOR.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            }
                            if (lstpersonalFolderRule[i].PROPERTY_ID != null)
                            {
                                CSQLManager.MakeParm(ref oMiscDs, PERSONAL_FOLDER_CRITERIA.PROPERTY_ID, CEnumerator.DBManager.DataTypes.LONG, lstpersonalFolderRule[i].PROPERTY_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            }
                            if (lstpersonalFolderRule[i].PROPERTY_VALUE != null)
                            {
                                CSQLManager.MakeParm(ref oMiscDs, PERSONAL_FOLDER_CRITERIA.PROPERTY_VALUE, CEnumerator.DBManager.DataTypes.STRING, lstpersonalFolderRule[i].PROPERTY_VALUE, CEnumerator.DBManager.DBOperators.EQUAL);
                            }
                            // As on the add path, the key value list is comma-joined, and an empty
                            // list sends no value for this column.
                            if (lstpersonalFolderRule[i].PROPERTY_KEY_VALUE != null && lstpersonalFolderRule[i].PROPERTY_KEY_VALUE.Count > 0)
                            {
                                CSQLManager.MakeParm(ref oMiscDs, PERSONAL_FOLDER_CRITERIA.PROPERTY_KEY_VALUE, CEnumerator.DBManager.DataTypes.STRING, string.Join(",", lstpersonalFolderRule[i].PROPERTY_KEY_VALUE), CEnumerator.DBManager.DBOperators.EQUAL);
                            }
                            if (lstpersonalFolderRule[i].SL_NO != null)
                            {
                                CSQLManager.MakeParm(ref oMiscDs, PERSONAL_FOLDER_CRITERIA.SL_NO, CEnumerator.DBManager.DataTypes.LONG, lstpersonalFolderRule[i].SL_NO.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            }
                            if (lstpersonalFolderRule[i].PROPERTY_TYPE != null)
                            {
                                CSQLManager.MakeParm(ref oMiscDs, PERSONAL_FOLDER_CRITERIA.PROPERTY_TYPE, CEnumerator.DBManager.DataTypes.LONG, lstpersonalFolderRule[i].PROPERTY_TYPE.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            }
                            // A modify rule with every optional property null yields no parameter
                            // rows. No update is queued for it, and the rule produces no SQL.
                            if (oMiscDs != null && oMiscDs.Tables.Count > 0 && oMiscDs.Tables[0].Rows.Count > 0)
                            {
                                // The SET clause is built from the collected columns, with the
                                // client time zone passed in. UPDATE_PF_CRITERIA takes its
                                // parameters in the order criteria id, then SET clause.
                                sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oMiscDs);
                                oParams = new List<string>();
                                oParams.Add(lstpersonalFolderRule[i].PF_CRITERIA_ID.ToString());
                                oParams.Add(sSetStatement);
                                oSqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDERS, CEnumerator.PersonalFolder.SqlId.UPDATE_PF_CRITERIA, oParams));
                            }
                        }
                    }

                    //Updating the RULE_INTERNAL Column of PERSONAL_FOLDERS Table
                    if (oManagePersonalFolderRule.personalFolderHeader.RULE_INTERNAL!=null)
                    {
                        oMiscDs = new DataSet();
                        // The header's RULE_INTERNAL text goes through CTools.CompileSQL before it
                        // becomes the column value.
                        CSQLManager.MakeParm(ref oMiscDs, PERSONAL_FOLDERS.RULE_INTERNAL, CEnumerator.DBManager.DataTypes.STRING, oTools.CompileSQL(oManagePersonalFolderRule.personalFolderHeader.RULE_INTERNAL), CEnumerator.DBManager.DBOperators.EQUAL);
                        sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oMiscDs);
                        oParams = new List<string>();
                        oParams.Add(oManagePersonalFolderRule.personalFolderHeader.FOLDER_ID.ToString());
                        // Single quotes in the SET clause are replaced by the marker text before
                        // the clause is placed into UPDATE_PF_INTERNAL. That statement takes the
                        // folder id first, then the clause.
                        oParams.Add(sSetStatement.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                        oSqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDERS, CEnumerator.PersonalFolder.SqlId.UPDATE_PF_INTERNAL, oParams));
                    }
                }
                // All queued statements go to ExecuteSQL in one call, in the order they were
                // added. With an empty list the database is not called and the result stays
                // UNKNOWN.
                if (oSqlList.Count > 0 && oDbManager.ExecuteSQL(oSqlList) == CEnumerator.ReturnCode.SUCCESS)
                {
                    nReturnCode = CEnumerator.ReturnCode.SUCCESS;
                }
            }
            catch (Exception e)
            {
                // The exception message becomes the parameter of message 1 on the baton. The
                // return code stays UNKNOWN.
                oSqlNonPFDetailsList = new List<string>();
                oSqlNonPFDetailsList.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(intModule: CEnumerator.Modules.PERSONAL_FOLDERS, i: 1, forParams: oSqlNonPFDetailsList));
            }
            finally
            {
                // Runs after every return above, including the early ones, so each ENTERED
                // diagnosis has a matching EXITED.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXITED);
                oDiagnostics = null;
                oDbManager = null;
                oSqlList = null;
                oSqlNonPFDetailsList = null;
                oParams = null;
                oTools = null;
                oMiscDs=null;
                lstCustomCriteria = null;
                lstpersonalFolderRule = null;
                lstDeleteCustomCriteria = null;
            }
            return nReturnCode;
        }

        #region TECHNICAL
        /// <summary>
        /// Requests each listed statement text by id and discards the result. It runs no SQL and
        /// changes no state of this class.
        /// </summary>
        public void CustomCriteriaSQLUsage()
        {
            CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDERS, CEnumerator.PersonalFolder.SqlId.GET_CUSTOM_CRITERIA_FOR_WHEN_VALUE_EXPRESSION_AND_REFERENCE_ID);
            CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDERS, CEnumerator.PersonalFolder.SqlId.GET_CUSTOM_CRITERIA_FOR_THEN_VALUE_EXPRESSION_AND_REFERENCE_ID);
            CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDERS, CEnumerator.PersonalFolder.SqlId.GET_CUSTOM_CRITERIA_FOR_THEN_VALUE_EXPRESSION_AND_REFERENCE_ID);
            CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDERS, CEnumerator.PersonalFolder.SqlId.GET_MY_CUSTOM_CRITERIA_CONDITIONAL_VALUES);
            CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDERS, CEnumerator.PersonalFolder.SqlId.GET_PORTAL_CUSTOM_CRTIERIA_CONDITIONAL_VALUES);
            CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDERS, CEnumerator.PersonalFolder.SqlId.GET_ALL_CUSTOM_CRTIERIA_CONDITIONAL_VALUES);
            CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDERS, CEnumerator.PersonalFolder.SqlId.GET_MY_CUSTOM_EXPRESSION_FROM_PROPERTY_ID_);
            CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDERS, CEnumerator.PersonalFolder.SqlId.GET_SUPPORT_FUNCTION_PARAMETER_FOR_PF_CRITERIA);
            CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDERS, CEnumerator.PersonalFolder.SqlId.GET_CUSTOM_EXPRESSION_FROM_PROPERTY_ID_);
            CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDERS, CEnumerator.PersonalFolder.SqlId.GET_PORTAL_CUSTOM_EXPRESSION_FROM_PROPERTY_ID_);
            CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDERS, CEnumerator.PersonalFolder.SqlId.GET_CUSTOM_EXPRESSION_FROM_PROPERTY_ID_);
            CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDERS, CEnumerator.PersonalFolder.SqlId.GET_PORTAL_CUSTOM_EXPRESSION_FROM_PROPERTY_ID_);
            CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDERS, CEnumerator.PersonalFolder.SqlId.GET_CUSTOM_CRITERIA_THEN_VALUES);

            // The two sequence lookups for standard and custom fields are fetched the same way as
            // the rest, with no parameters and nothing stored.
            CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDERS, CEnumerator.PersonalFolder.SqlId.GET_SEQUENCE_OF_A_PROPERTY_FOR_STANDARD_FIELD);
            CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDERS, CEnumerator.PersonalFolder.SqlId.GET_SEQUENCE_OF_A_PROPERTY_FOR_CUSTOM_FIELD);

            CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDERS, CEnumerator.PersonalFolder.SqlId.GET_SEQUENCE_FOR_AP_PROPERTY_FOR_ACTION_FIELD);
            CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDERS, CEnumerator.PersonalFolder.SqlId.GET_CUSTOM_CRITERIA_WHEN_VALUES);
            // The last fetch in the list; like the others, its text is not used or returned.
            CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDERS, CEnumerator.PersonalFolder.SqlId.GET_CC_SEQUENCE_FOR_ACTION_FIELD);
        }
        #endregion
    }
}
