/*
 * Checks a personal folder's rule list and, when it passes, builds the rule text and stores it on
 * the folder header the caller passed in. The method first reads the folder's type settings from
 * the database for an existing folder, or from the header for a new one, and rejects folders that
 * may not be changed. It then turns folder and team membership rules on generic-string properties
 * into display codes. Next it fills the rule tables from GetSchemaRuleText with default, property
 * and folder rows, which GenerateRuleText turns into internal and external text.
 * ValidatePersonalFolderRuleCriteria then checks that internal text, and JoinNumericKeyValues
 * prepares key lists for the generic-string lookup.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CPersonalFolder
    {
        /// <summary>
        /// Returns success only when every check passes and the generated rule is accepted; every
        /// other path returns -1 and usually adds a message to moBaton.Messages. The method changes
        /// the caller's object: PROPERTY_VALUE on some rules, and RULE_INTERNAL and RULE_EXTERNAL
        /// on the header. bExtentToChild changes the failure wording and blocks extension when the
        /// folder already has a system criteria.
        /// </summary>
        public CEnumerator.ReturnCode ValidateMangePersonalFolderRule(Wrench_DataContract.PersonalFolder.PersonalFolder oManagePersonalFolderRule, bool bExtentToChild = false)
        {
            CDiagnostics lobjDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            // The -1 value is a sentinel that matches no named return code. It is returned
            // unchanged by every early exit and by the outer catch, so a caller can tell success
            // only by comparing with ReturnCode.success.
            CEnumerator.ReturnCode lReturn = ((CEnumerator.ReturnCode)(-1));
            CEnumerator.ReturnCode lReturnSub = ((CEnumerator.ReturnCode)(-1));
            CDBManager pobjDBManager = null;
            List<string> lOut = null;
            bool bIsValidRuleForCriteriaId = true;
            DataSet ds = null;
            List<Wrench_DataContract.PersonalFolder.PersonalFolderRule> personalFolderRules = null;
            string criteriaType = string.Empty;
            List<string> lOutCriteria = null;
            string sGenStrDispStyleCodes = string.Empty;
            string personalFolderRulePropertyIds = string.Empty;
            string personalFolderRuleAdvPropertyIds = string.Empty;
            // A value of -1 means the object type is unknown. It stays -1 for a new folder whose
            // header has no OBJECT_TYPE, and the property rows below then leave OBJECT_TYPE empty.
            int object_type = -1;
            DataSet dsCriteria = null;
            DataSet dsCriteriaData = null;
            List<Wrench_DataContract.PersonalFolder.PersonalFolderRule> daAdvCriteriaRules = null;
            List<Wrench_DataContract.PersonalFolder.PersonalFolderRule> daCriteriaRules = null;
            List<Wrench_DataContract.PersonalFolder.PersonalFolderRule> daDefaultCriteriaRules = null;
            string sGenStrConditions = string.Empty;
            string strSQL = string.Empty;
            string sPropertIds = string.Empty;
            int siObjectType = -1;
            int siObjectSubType = -1;
            int siViewMode = -1;
            string RULE_INTERNAL = string.Empty;
            string stringRule = string.Empty;
            bool bValidAdvancedCriteria = false;
            CTools objTools = null;
            string sSQL = string.Empty;
            string message = string.Empty;
            CUtility objUtility = new CUtility(ref moBaton);
            DataRow drNewRow = null;
            DataRow drNewPropertyRow = null;
            DataRow drNewRowRuleData = null;
            DataRow drNewRuleData = null;
            DataSet dsData = null;
            DataRow[] dRows = null;
            int iPropertyId = -1;
            string strPropertyKeyValue = string.Empty;
            bool isTrue = true;
            DataSet dsTransValue = null;
            string transValue = string.Empty;
            List<Wrench_DataContract.PersonalFolder.PersonalFolderRule> criteriaRules = null;
            string genStrDispStyleCode = string.Empty;

            try
            {
                lobjDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.on);
                pobjDBManager = new CDBManager(ref moBaton);
                objTools = new CTools(ref moBaton);
                // An empty rule list is rejected with the Normal rule message before any database
                // work. A non-null header with a null rule list throws here instead, and the outer
                // catch reports it as a Problem message.
                if (oManagePersonalFolderRule == null || oManagePersonalFolderRule.personalFolderRules.Count <= 0)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.RuleMessage.Normal, null, 1), "", -1, -1, "");
                    return lReturn;
                }
                personalFolderRules = new List<Wrench_DataContract.PersonalFolder.PersonalFolderRule>();
                // Sorting by SL_NO fixes the order of every later filtered list, so rows reach the
                // schema tables in serial-number order within each operation group.
                personalFolderRules = oManagePersonalFolderRule.personalFolderRules.OrderBy(x => x.SL_NO).ToList();
                if (personalFolderRules != null && personalFolderRules.Count > 0)
                {
                    // Collects the distinct ids of Regular-type rules as a comma list, for example
                    // rules with PROPERTY_ID 5, 5 and 9 give "5,9". This list decides whether the
                    // generic-string translation step runs at all.
                    sGenStrConditions = string.Join(",", personalFolderRules.Where(c => c.PROPERTY_TYPE == (int)CEnumerator.FolderRuleType.Regular).Select(c => c.PROPERTY_ID).Distinct().ToArray()).TrimStart(',');
                    sPropertIds = string.Join(",", personalFolderRules.Where(c => c.PROPERTY_TYPE == (int)CEnumerator.FolderRuleType.RuleProperty).Select(c => c.PROPERTY_ID).Distinct().ToArray()).TrimStart(',');
                }
                // A FOLDER_ID means the folder already exists, so its type, sub type and view mode
                // come from the stored criteria and not from the request header.
                if (oManagePersonalFolderRule.personalFolderHeader.FOLDER_ID != null)
                {
                    ds = new DataSet();
                    CSQLManager.MakeParm(ref ds, "FOLDER_ID", CEnumerator.DBManager.DataTypes.Number, $"{oManagePersonalFolderRule.personalFolderHeader.FOLDER_ID}", CEnumerator.DBManager.DBOperators.Equal);
                    // The folder's FOLDER_STRING for this id is read into sSQL, which is only used
                    // to name the folder in the extend-to-children failure message.
                    pobjDBManager.GetFieldValue("PERSONAL_FOLDER", "FOLDER_STRING", ref sSQL, ds);
                    if (bExtentToChild)
                    {
                        message = $"Failed to extend current modification into child folders '{sSQL}'";
                    }
                    else
                    {
                        message = "Failed to manage rule";
                    }
                    lOut = new List<string>();
                    lOut.Add(oManagePersonalFolderRule.personalFolderHeader.FOLDER_ID + "");
                    dsCriteria = new DataSet();
                    // The stored criteria row for the folder is read. If no row comes back,
                    // object_type, siObjectSubType and siViewMode stay at -1 and none of the
                    // blocking checks below run.
                    dsCriteria = pobjDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.SQLPersonalFolder.GetPersonalFolderCriteria, lOut), false);
                    if (dsCriteria != null && dsCriteria.Tables.Count > 0 && dsCriteria.Tables[0].Rows.Count > 0)
                    {
                        if (dsCriteria.Tables[0].Rows[0]["OBJECT_TYPE"] != DBNull.Value)
                        {
                            // int.TryParse sets the output to 0 when parsing fails, so an
                            // unreadable stored value becomes 0 rather than keeping -1.
                            int.TryParse(dsCriteria.Tables[0].Rows[0]["OBJECT_TYPE"].ToString(), out object_type);
                        }
                        if (dsCriteria.Tables[0].Rows[0]["OBJECT_SUB_TYPE"] != DBNull.Value)
                        {
                            int.TryParse(dsCriteria.Tables[0].Rows[0]["OBJECT_SUB_TYPE"].ToString(), out siObjectSubType);
                        }
                        if (dsCriteria.Tables[0].Rows[0]["VIEW_MODE"] != DBNull.Value)
                        {
                            int.TryParse(dsCriteria.Tables[0].Rows[0]["VIEW_MODE"].ToString(), out siViewMode);
                        }
                        if (object_type == (int)CEnumerator.Objects.FOLDER && siObjectSubType == (int)CEnumerator.ObjectSubType.AutoGeneratedFolders)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.FolderRuleSystemCriteriaMsg.InvalidSubFolderCriteriaToUpdate, null, 1), message, (int)CEnumerator.Objects.PERSONAL_FOLDER, Convert.ToInt32(oManagePersonalFolderRule.personalFolderHeader.FOLDER_ID), "");
                            return lReturn;
                        }
                        //child folders
                        if (bExtentToChild && dsCriteria.Tables[0].Rows[0]["SYS_CRITERIA_ID"] != DBNull.Value && Convert.ToInt32(dsCriteria.Tables[0].Rows[0]["SYS_CRITERIA_ID"].ToString()) > 0 && personalFolderRules != null && personalFolderRules.Count > 0)
                        {
                            // This is reached only when extending to child folders, when the
                            // stored SYS_CRITERIA_ID is positive and when rules were supplied: a
                            // folder driven by a system criteria cannot push its rules down. A
                            // non-numeric stored id makes Convert.ToInt32 throw, and the outer
                            // catch reports it.
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.FolderRuleExtendMsgs.InvalidSystemCriteriaToExtend, null, 1), "", -1, -1, "");
                            return lReturn;
                        }
                    }
                }
                else
                {
                    if (oManagePersonalFolderRule.personalFolderHeader.OBJECT_TYPE != null)
                    {
                        // For a new folder the header values are converted directly. Unlike the
                        // TryParse path above, a value that cannot be converted throws and ends in
                        // the outer catch.
                        object_type = Convert.ToInt32(oManagePersonalFolderRule.personalFolderHeader.OBJECT_TYPE);
                    }
                    if (oManagePersonalFolderRule.personalFolderHeader.OBJECT_SUB_TYPE != null)
                    {
                        siObjectSubType = Convert.ToInt32(oManagePersonalFolderRule.personalFolderHeader.OBJECT_SUB_TYPE);
                    }
                    if (oManagePersonalFolderRule.personalFolderHeader.VIEW_MODE != null)
                    {
                        siViewMode = Convert.ToInt32(oManagePersonalFolderRule.personalFolderHeader.VIEW_MODE);
                    }
                }
                //validate advanced critera
                if (sGenStrConditions.Length > 0)
                {
                    // The query parameters are, in order, the object type, the comma list of
                    // Regular property ids and the language-specific DESCRIPTION column name. This
                    // block runs only when at least one Regular rule exists.
                    lOutCriteria = new List<string>();
                    lOutCriteria.Add(object_type.ToString());
                    lOutCriteria.Add(sGenStrConditions);
                    lOutCriteria.Add(objTools.GetLanguageSpecificField("DESCRIPTION"));
                    dsCriteriaData = new DataSet();
                    dsCriteriaData = pobjDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.SQLPersonalFolder.GetPersonalFolderPropertiesByCriteria, lOutCriteria), false);
                    if (dsCriteriaData != null && dsCriteriaData.Tables.Count > 0 && dsCriteriaData.Tables[0].Rows.Count > 0)
                    {
                        //genrating rule for each property based on generic string style
                        dRows = dsCriteriaData.Tables[0].Select("PROPERTY_NAME = 'GENEALOGY_STRING'");
                        // Only properties whose PROPERTY_NAME is GENEALOGY_STRING get their key
                        // values turned into generic-string display codes. Other returned
                        // properties are left alone.
                        if (dRows != null && dRows.Length > 0)
                        {
                            for (int i = 0; i < dRows.Length; i++)
                            {
                                iPropertyId = Convert.ToInt32(dRows[i]["PROPERTY_ID"]);
                                // Picks the rules on this property that use one of the four folder
                                // or team membership operators and are not default-property rules.
                                // Only these rules get PROPERTY_VALUE rewritten.
                                daAdvCriteriaRules = personalFolderRules.Where(x => x.PROPERTY_ID == iPropertyId && x.OPERATION_ID != (int)CEnumerator.Operation.DefaultProperty && (x.OPERATOR == (int)CEnumerator.Operator.ItemInFolder || x.OPERATOR == (int)CEnumerator.Operator.ItemNotInFolder || x.OPERATOR == (int)CEnumerator.Operator.ItemInTeam || x.OPERATOR == (int)CEnumerator.Operator.ItemNotInTeam)).ToList();
                                if (daAdvCriteriaRules != null && daAdvCriteriaRules.Count > 0)
                                {
                                    for (int incr = 0; incr < daAdvCriteriaRules.Count; incr++)
                                    {
                                        if (daAdvCriteriaRules[incr].PROPERTY_KEY_VALUE != null && daAdvCriteriaRules[incr].PROPERTY_KEY_VALUE.Count > 0)
                                        {
                                            // Empty entries are dropped before joining, for
                                            // example ["0012", "", " 7"] becomes "12,7". If any
                                            // entry is not a whole number, the join returns an
                                            // empty string and the rule is reported as invalid
                                            // below.
                                            strPropertyKeyValue = JoinNumericKeyValues(daAdvCriteriaRules[incr].PROPERTY_KEY_VALUE.Where(x => !String.IsNullOrEmpty(x)));
                                            if (strPropertyKeyValue.Trim().Length > 0)
                                            {
                                                lOutCriteria = new List<string>();
                                                lOutCriteria.Add(strPropertyKeyValue);
                                                dsTransValue = new DataSet();
                                                dsTransValue = pobjDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.GENERIC_STRINGS, (int)CEnumerator.GStringSQL.GetTransValue, lOutCriteria), false);
                                                if (dsTransValue != null && dsTransValue.Tables.Count > 0)
                                                {
                                                    // The lookup must return one row per key value. The
                                                    // count is compared with the full PROPERTY_KEY_VALUE
                                                    // list, empty entries included, so an unknown id or
                                                    // an empty entry makes the counts differ and the
                                                    // rule is reported as invalid.
                                                    if (dsTransValue.Tables[0].Rows.Count == daAdvCriteriaRules[incr].PROPERTY_KEY_VALUE.Count)
                                                    {
                                                        // PROPERTY_VALUE is replaced by the display-style
                                                        // codes joined with commas in the order the rows
                                                        // come back. A rule whose lookup returns no table at
                                                        // all is left unchanged and raises no message.
                                                        transValue = string.Join(",", dsTransValue.Tables[0].AsEnumerable().Select(row => row.Field<string>("GEN_STR_DISP_STYLE_CODE")).ToArray());
                                                        daAdvCriteriaRules[incr].PROPERTY_VALUE = transValue;
                                                    }
                                                    else
                                                    {
                                                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.GENERIC_STRINGS, (int)CEnumerator.GStringMessage.InvalidGenericStringId, null, 1), "", -1, -1, "");
                                                        // isTrue is only cleared, never set back to true, so
                                                        // the loops go on and add a message for every
                                                        // invalid rule before the method stops below.
                                                        isTrue = false;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.GENERIC_STRINGS, (int)CEnumerator.GStringMessage.InvalidGenericStringId, null, 1), "", -1, -1, "");
                                                isTrue = false;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Any invalid generic-string rule ends the method here, before any rule text
                    // is built.
                    if (!isTrue)
                    {
                        return lReturn;
                    }
                }

                dsData = new DataSet();
                // The schema dataset is used as two tables: table 0 holds one row per rule and
                // table 1 holds the key values of those rules. Rows go in grouped by operation:
                // default rules first, then property rules, then folder rules.
                dsData = objUtility.GetSchemaRuleText();
                daDefaultCriteriaRules = new List<Wrench_DataContract.PersonalFolder.PersonalFolderRule>();
                daDefaultCriteriaRules = personalFolderRules.Where(x => x.OPERATION_ID == (int)CEnumerator.Operation.DefaultProperty).ToList();
                if (daDefaultCriteriaRules != null)
                {
                    for (int incr = 0; incr < daDefaultCriteriaRules.Count(); incr++)
                    {
                        // Default-property rows carry only the criteria id, folder id, object type
                        // and operation. Their values and conditions are not written.
                        drNewRow = dsData.Tables[0].NewRow();
                        drNewRow["CRITERIA_ID"] = daDefaultCriteriaRules[incr].PF_CRITERIA_ID;
                        if (oManagePersonalFolderRule.personalFolderHeader.FOLDER_ID != null)
                        {
                            drNewRow["OBJECT_ID"] = oManagePersonalFolderRule.personalFolderHeader.FOLDER_ID;
                        }
                        drNewRow["OBJECT_TYPE"] = object_type;
                        drNewRow["OPERATION_ID"] = (int)CEnumerator.Operation.DefaultProperty;
                        dsData.Tables[0].Rows.Add(drNewRow);
                    }
                    dsData.AcceptChanges();
                    // This flag is set once the default-rule pass completes, and it is read only
                    // when GenerateRuleText produces empty internal text.
                    bValidAdvancedCriteria = true;
                }

                criteriaRules = new List<Wrench_DataContract.PersonalFolder.PersonalFolderRule>();
                criteriaRules = personalFolderRules.Where(y => y.OPERATION_ID == (int)CEnumerator.Operation.Property).ToList();
                if (criteriaRules != null)
                {
                    for (int incr = 0; incr < criteriaRules.Count; incr++)
                    {
                        // Property rows are matched to their key-value rows in table 1 through
                        // SL_NO, as the inner loop below shows. Folder rows are matched through
                        // CRITERIA_ID instead.
                        drNewPropertyRow = dsData.Tables[0].NewRow();
                        if (oManagePersonalFolderRule.personalFolderHeader.FOLDER_ID != null)
                        {
                            drNewPropertyRow["OBJECT_ID"] = oManagePersonalFolderRule.personalFolderHeader.FOLDER_ID;
                        }
                        drNewPropertyRow["OPERATION_ID"] = (int)CEnumerator.Operation.Property;
                        drNewPropertyRow["SL_NO"] = criteriaRules[incr].SL_NO;
                        drNewPropertyRow["OPERATOR"] = criteriaRules[incr].OPERATOR;
                        drNewPropertyRow["PROPERTY_ID"] = criteriaRules[incr].PROPERTY_ID;
                        drNewPropertyRow["PROPERTY_TYPE"] = criteriaRules[incr].PROPERTY_TYPE;
                        if (object_type != -1)
                        {
                            drNewPropertyRow["OBJECT_TYPE"] = object_type;
                        }
                        // In property rows an empty string is treated like null and the column
                        // stays DBNull. The folder rows below test only for null, so an empty
                        // string is written there.
                        if (!String.IsNullOrEmpty(criteriaRules[incr].PROPERTY_VALUE))
                        {
                            drNewPropertyRow["PROPERTY_VALUE"] = criteriaRules[incr].PROPERTY_VALUE;
                        }
                        if (!String.IsNullOrEmpty(criteriaRules[incr].CONDITION1))
                        {
                            drNewPropertyRow["CONDITION1"] = criteriaRules[incr].CONDITION1;
                        }
                        if (!String.IsNullOrEmpty(criteriaRules[incr].CONDITION2))
                        {
                            drNewPropertyRow["CONDITION2"] = criteriaRules[incr].CONDITION2;
                        }
                        if (!String.IsNullOrEmpty(criteriaRules[incr].CONDITION3))
                        {
                            drNewPropertyRow["CONDITION3"] = criteriaRules[incr].CONDITION3;
                        }

                        dsData.Tables[0].Rows.Add(drNewPropertyRow);

                        // Each key value becomes its own table 1 row, for example a rule with
                        // SL_NO 3 and keys ["12", "7"] adds two rows, both with SL_NO 3.
                        if (criteriaRules[incr].PROPERTY_KEY_VALUE != null && criteriaRules[incr].PROPERTY_KEY_VALUE.Count > 0)
                        {
                            for (int i = 0; i < criteriaRules[incr].PROPERTY_KEY_VALUE.Count; i++)
                            {
                                drNewRowRuleData = dsData.Tables[1].NewRow();
                                drNewRowRuleData["SL_NO"] = criteriaRules[incr].SL_NO;
                                drNewRowRuleData["PROPERTY_KEY_VALUE"] = criteriaRules[incr].PROPERTY_KEY_VALUE[i];
                                dsData.Tables[1].Rows.Add(drNewRowRuleData);
                            }
                        }
                    }
                    dsData.AcceptChanges();
                }

                daCriteriaRules = new List<Wrench_DataContract.PersonalFolder.PersonalFolderRule>();
                daCriteriaRules = personalFolderRules.Where(y => y.OPERATION_ID == (int)CEnumerator.Operation.Folders).ToList();
                if (daCriteriaRules != null)
                {
                    for (int incr = 0; incr < daCriteriaRules.Count; incr++)
                    {
                        drNewRuleData = dsData.Tables[0].NewRow();
                        if (oManagePersonalFolderRule.personalFolderHeader.FOLDER_ID != null)
                        {
                            drNewRuleData["OBJECT_ID"] = oManagePersonalFolderRule.personalFolderHeader.FOLDER_ID;
                        }
                        drNewRuleData["OBJECT_TYPE"] = object_type;
                        drNewRuleData["OPERATION_ID"] = (int)CEnumerator.Operation.Folders;
                        drNewRuleData["CRITERIA_ID"] = daCriteriaRules[incr].PF_CRITERIA_ID;
                        // SL_NO may be null for folder rules, and then the column stays DBNull.
                        // These rows rely on CRITERIA_ID for the link to their key values.
                        if (daCriteriaRules[incr].SL_NO != null)
                        {
                            drNewRuleData["SL_NO"] = daCriteriaRules[incr].SL_NO;
                        }
                        drNewRuleData["OPERATOR"] = daCriteriaRules[incr].OPERATOR;
                        drNewRuleData["PROPERTY_ID"] = daCriteriaRules[incr].PROPERTY_ID;
                        drNewRuleData["PROPERTY_TYPE"] = daCriteriaRules[incr].PROPERTY_TYPE;
                        if (daCriteriaRules[incr].PROPERTY_VALUE != null)
                        {
                            drNewRuleData["PROPERTY_VALUE"] = daCriteriaRules[incr].PROPERTY_VALUE;
                        }
                        if (daCriteriaRules[incr].CONDITION1 != null)
                        {
                            drNewRuleData["CONDITION1"] = daCriteriaRules[incr].CONDITION1;
                        }

                        if (daCriteriaRules[incr].CONDITION2 != null)
                        {
                            drNewRuleData["CONDITION2"] = daCriteriaRules[incr].CONDITION2;
                        }

                        if (daCriteriaRules[incr].CONDITION3 != null)
                        {
                            drNewRuleData["CONDITION3"] = daCriteriaRules[incr].CONDITION3;
                        }
                        dsData.Tables[0].Rows.Add(drNewRuleData);

                        if (daCriteriaRules[incr].PROPERTY_KEY_VALUE != null && daCriteriaRules[incr].PROPERTY_KEY_VALUE.Count > 0)
                        {
                            for (int i = 0; i < daCriteriaRules[incr].PROPERTY_KEY_VALUE.Count; i++)
                            {
                                drNewRowRuleData = dsData.Tables[1].NewRow();
                                drNewRowRuleData["CRITERIA_ID"] = daCriteriaRules[incr].PF_CRITERIA_ID;
                                drNewRowRuleData["PROPERTY_KEY_VALUE"] = daCriteriaRules[incr].PROPERTY_KEY_VALUE[i];
                                dsData.Tables[1].Rows.Add(drNewRowRuleData);
                            }
                        }
                    }
                }

                //generate rule
                RULE_INTERNAL = string.Empty;
                // GenerateRuleText fills RULE_INTERNAL and stringRule through ref parameters from
                // both tables. When it does not return success, the method returns -1 without
                // adding a message of its own.
                if (objUtility.GenerateRuleText(CEnumerator.Objects.PERSONAL_FOLDER, dsData, ref RULE_INTERNAL, ref stringRule, CEnumerator.Utilities.RuleType.PERSONAL_FOLDER) != CEnumerator.ReturnCode.success)
                {
                    return lReturn;
                }
                if (RULE_INTERNAL.Length > 0)
                {
                    try
                    {
                        // The internal rule is checked against the object type and sub type, the
                        // folder id (or -1 for a new folder) and the header's SYS_CRITERIA_ID (or
                        // -1). The stored system criteria id read earlier is not the one passed
                        // here.
                        lReturnSub = ValidatePersonalFolderRuleCriteria(RULE_INTERNAL, object_type, (int)CEnumerator.PersonalFolderRuleType.CRITERIA, siObjectSubType, string.Empty, oManagePersonalFolderRule.personalFolderHeader.FOLDER_ID != null ? Convert.ToInt32(oManagePersonalFolderRule.personalFolderHeader.FOLDER_ID) : -1, string.Empty, (oManagePersonalFolderRule.personalFolderHeader.SYS_CRITERIA_ID != null) ? Convert.ToInt32(oManagePersonalFolderRule.personalFolderHeader.SYS_CRITERIA_ID) : -1);
                        if (lReturnSub == CEnumerator.ReturnCode.success)
                        {
                            // Only a validated rule is written back, as RULE_INTERNAL for the
                            // internal form and RULE_EXTERNAL for the readable text from
                            // stringRule.
                            oManagePersonalFolderRule.personalFolderHeader.RULE_INTERNAL = RULE_INTERNAL;
                            oManagePersonalFolderRule.personalFolderHeader.RULE_EXTERNAL = stringRule;
                        }
                        else if (lReturnSub == CEnumerator.ReturnCode.failure)
                        {
                            bIsValidRuleForCriteriaId = false;
                        }
                    }
                    catch (Exception)
                    {
                        // An exception during validation is reported with the Advanced rule
                        // message, tagged with the folder id, and makes the method return -1
                        // instead of reaching the outer catch.
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.RuleMessage.Advanced, null, 1), message, (int)CEnumerator.Objects.PERSONAL_FOLDER, Convert.ToInt32(oManagePersonalFolderRule.personalFolderHeader.FOLDER_ID), "");
                        bIsValidRuleForCriteriaId = false;
                    }
                }
                else
                {
                    // When no internal text was produced, the header's RULE_INTERNAL is cleared
                    // once the default-rule pass has run, so an empty rule set does not keep an
                    // old rule.
                    if (bValidAdvancedCriteria)
                    {
                        oManagePersonalFolderRule.personalFolderHeader.RULE_INTERNAL = string.Empty;
                    }
                }
                if (bIsValidRuleForCriteriaId)
                {
                    // This is the only place lReturn becomes success, so every exception thrown
                    // earlier leaves it at -1.
                    lReturn = CEnumerator.ReturnCode.success;
                }
            }
            catch (Exception ex)
            {
                lOut = new List<string>();
                lOut.Add(ex.Message);
                // The exception text is passed as the argument to the Problem message, and the
                // method then returns -1.
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.RuleMessage.Problem, lOut, 1), "", -1, -1, "");
            }
            finally
            {
                // The diagnostics trigger is switched off here on every exit path, including the
                // early returns inside the try block.
                lobjDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.off);
                lobjDiagnostics = null;
                pobjDBManager = null;
                lOut = null;
                lOutCriteria = null;
                ds = null;
                dsCriteria = null;
                dsCriteriaData = null;
                daAdvCriteriaRules = null;
                daCriteriaRules = null;
                daDefaultCriteriaRules = null;
                objTools = null;
                objUtility = null;
                drNewRow = null;
                drNewPropertyRow = null;
                drNewRuleData = null;
            }
            return lReturn;

        }

        /// <summary>
        /// Each value must parse as a whole number in long range; the first failure returns an
        /// empty string for the whole set. long.TryParse with default styles accepts leading and
        /// trailing spaces and a sign, so " 7" and "0012" become "7" and "12", written in invariant
        /// culture. An empty input also gives an empty string.
        /// </summary>
        private static string JoinNumericKeyValues(IEnumerable<string> values)
        {
            List<string> keyValues = new List<string>();
            long lKeyValue;
            foreach (string value in values)
            {
                if (!long.TryParse(value, out lKeyValue))
                {
                    return string.Empty;
                }
                // Writing the parsed number instead of the raw text means the list passed to the
                // generic-string lookup contains only digits, optional minus signs and commas.
                keyValues.Add(lKeyValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            return string.Join(",", keyValues);
        }
    }
}
