/*
 * Validates a set of add, edit and delete operations on a personal folder's rules and, when they
 * pass, rebuilds the folder's internal criteria string into the header's RULE_INTERNAL. The method
 * resolves the object type, loads property metadata and the stored rule rows, then applies
 * deletes, adds and edits, in that order, to a copy of those rows. It sorts the rows by SL_NO and
 * walks them to check operators, conditions and values while appending one criteria fragment per
 * row. Errors go to moBaton.Messages, and the result stays FAIL unless every check passes and
 * ValidatePersonalFolderRuleCriteria accepts the built string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.PersonalFolder;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    /// <summary>
    /// Personal Folder
    /// </summary>
    public partial class CPersonalFolder
    {
        /// <summary>
        /// Validate Manage Personal Folder Rule Copy
        /// </summary>
        /// <param name="oManagePersonalFolderRule">manage Personal Folder Rule</param>
        /// <param name="bExtentToChild">Flag to chech condition for child</param>
        /// <returns>FAIL on error, SUCCESS otherwise</returns>
        public CEnumerator.ReturnCode ValidateMangePersonalFolderRuleCopy1(PersonalFolder oManagePersonalFolderRule, bool bExtentToChild = false)
        {
            // The diagnostics object and each helper created below take moBaton by reference.
            // Error details are added to moBaton.Messages, while the return value only tells FAIL
            // from SUCCESS, so callers must read the messages to learn why a rule set was
            // rejected.
            var oDiagnostics = new CDiagnostics(ref moBaton);
            // Starts as FAIL so that every early return and the outer catch block report failure
            // without extra work. It is switched to SUCCESS in one place only, near the end, when
            // vbVaild is still true.
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.FAIL;
            CDBManager oGetDB = null;
            List<string> oMessageParms = null;
            // Cleared by checks that should report all of their problems before stopping, while
            // other checks add a message and return at once. It is read before sorting, before the
            // final criteria validation and at the end, so several messages can pile up for one
            // call.
            bool vbVaild = true;
            DataSet oProperties = null;
            // Holds the request's rules ordered by SL_NO. The DELETE, ADD and EDIT lists and both
            // comma-separated property ID strings are all drawn from this one list.
            List<PersonalFolderRule> oPropertyID = null;
            // These three flags build up across every row of the main loop and are only reported
            // after it, each as a single message (19, 20 and 21), however many rows tripped them.
            bool bChckForPropertyType = false;
            bool bChckForOperatorDateTime = false;
            bool vbChckForConditionString = false;
            string sRuleInternal = string.Empty;
            DataSet oTableName = null;
            List<string> oSqlStmts = null;
            // sV2pPropertys holds the distinct IDs of PROPERTY_TYPE 1 rules and sV3pCpropertys
            // those of PROPERTY_TYPE 2. Whether each string is empty decides which metadata and
            // existence queries run and, through iIndex, which result table is read for each kind.
            string sV2pPropertys = string.Empty;
            string sV3pCpropertys = string.Empty;
            List<string> SqlStmts = null;
            DataSet oTableStructures = null;
            int iObjectType = -1;
            DataSet oObjectType = null;
            int iViewMode = -1;
            DataSet oObjectViewMode = null;
            List<PersonalFolderRule> oPersonalFolderRuleSequenceNumber = null;
            List<PersonalFolderRule> oPersonalFolderOprerator = null;
            List<PersonalFolderRule> oPersonalFolderRuleSequenceNumberWithFieldsChange = null;
            DataRow[] oPropertySeq = null;
            DataRow[] oPropertieRow = null;
            bool bCurrentDateValue = false;
            // Positional index into the multi-table results of oTableName and oProperties: the
            // standard-property table comes first when present and the custom-property table after
            // it.
            int iIndex = 0;
            // bFlagInterval and bCritter are reset to true before each value check. A false
            // bFlagInterval afterwards adds message 46 and a false bCritter adds message 47, both
            // naming the property.
            bool bFlagInterval = true;
            bool bCritter = true;
            string sKeyFiledName = string.Empty;
            string sPropertyValue = string.Empty;
            int iCriteriaID = -1;
            int iObjectSubType = -1;
            int iSlNO = -1;
            DataRow[] dotherrows;
            int index;
            string sFolder = string.Empty;
            string sMessage = string.Empty;
            string sFormatFouse = string.Empty;
            CTools oTools = null;
            bool bRuleDeleted = false;
            try
            {
                // Records entry. The matching exit record sits in the finally block, so it is
                // written on every return path, including the early returns inside the try.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTER_FUNCTION);
                oGetDB = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                new CUtility(ref moBaton);
                //Check for Manage Personal Folder Rule
                if (oManagePersonalFolderRule is null || oManagePersonalFolderRule.personalFolderRules.Count <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_PERSONAL_FOLDER, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);

                    return oReturnCode;
                }

                // OrderBy is a stable sort, so rules with equal SL_NO keep their request order.
                // For a nullable SL_NO, null values sort ahead of all numbers.
                var personalFolderRulesOrder = oManagePersonalFolderRule.personalFolderRules.OrderBy(x => x.SL_NO);
                oPropertyID = personalFolderRulesOrder.ToList();
                if (oPropertyID != null && oPropertyID.Count > 0)
                {
                    // Example: type-1 rules with PROPERTY_ID 5, 9 and 5 give "5,9". string.Join
                    // renders a null ID as an empty element, so IDs null and 5 give ",5", and
                    // TrimStart turns that into "5".
                    sV2pPropertys = (string.Join(",", oPropertyID.Where(c => c.PROPERTY_TYPE == 1).Select(c => c.PROPERTY_ID).Distinct().ToArray())).TrimStart(',');
                    sV3pCpropertys = (string.Join(",", oPropertyID.Where(c => c.PROPERTY_TYPE == 2).Select(c => c.PROPERTY_ID).Distinct().ToArray())).TrimStart(',');
                    // For an existing folder, the object type, sub type and view mode come from
                    // the database row for that folder. Without a FOLDER_ID they are taken from
                    // the request header instead.
                    if (oManagePersonalFolderRule.personalFolderHeader.FOLDER_ID != null)
                    {
                        oObjectViewMode = new DataSet();
                        CSQLManager.MakeParm(ref oObjectViewMode, "FOLDER_ID", CEnumerator.DBManager.DataTypes.NUMBER, oManagePersonalFolderRule.personalFolderHeader.FOLDER_ID.ToString());
                        // The folder string read here is used only inside the child-folder wording
                        // of sMessage.
                        oGetDB.GetFieldValue("PERSONAL_FOLDER", "FOLDER_STRING", ref sFolder, oObjectViewMode);
                        // sMessage is the context text passed with every later error message. The
                        // child-folder wording is chosen when bExtentToChild is set, and the
                        // generic wording otherwise.
                        if (bExtentToChild)
                        {
                            sMessage = "Failed to extend current modification into child folders '" + sFolder + "'";
                        }
                        else
                        {
                            sMessage = "Failed to manage rule";
                        }
                        oMessageParms = new List<string>();
                        oMessageParms.Add(oManagePersonalFolderRule.personalFolderHeader.FOLDER_ID.ToString());
                        oObjectType = new DataSet();
                        // Only the first row of this query is read. int.TryParse writes 0 when the
                        // text does not parse, so iObjectType stays -1 only when OBJECT_TYPE is
                        // DBNull, which is the case reported as message 36. If the query returns
                        // no rows, all three values stay -1 and processing goes on.
                        oObjectType = oGetDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_PERSONAL_FOLDER, (int)CEnumerator.PersonalFolder.SqlStatement.ILG_GET_PERSONAL_FOLDERS_UNDER_IMPACT, oMessageParms));

                        if (oObjectType != null && oObjectType.Tables.Count > 0 && oObjectType.Tables[0].Rows.Count > 0)
                        {
                            if (oObjectType.Tables[0].Rows[0]["OBJECT_TYPE"] != DBNull.Value)
                            {
                                int.TryParse(oObjectType.Tables[0].Rows[0]["OBJECT_TYPE"].ToString(), out iObjectType);
                            }
                            if (oObjectType.Tables[0].Rows[0]["OBJECT_SUB_TYPE"] != DBNull.Value)
                            {
                                int.TryParse(oObjectType.Tables[0].Rows[0]["OBJECT_SUB_TYPE"].ToString(), out iObjectSubType);
                            }
                            if (oObjectType.Tables[0].Rows[0]["VIEW_MODE"] != DBNull.Value)
                            {
                                int.TryParse(oObjectType.Tables[0].Rows[0]["VIEW_MODE"].ToString(), out iViewMode);
                            }
                            if (iObjectType == -1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_PERSONAL_FOLDER, 36), sMessage, 27, Convert.ToInt32(oManagePersonalFolderRule.personalFolderHeader.FOLDER_ID), "", 1, null, CEnumerator.MessageType.Error);
                                return oReturnCode;
                            }
                        }

                    }
                    else
                    {
                        // Each header value is converted only when present. Any that is missing
                        // stays at -1, and iObjectType is later cast to CEnumerator.Objects and
                        // compared with BIZ_WBS as it stands.
                        if (oManagePersonalFolderRule.personalFolderHeader.OBJECT_TYPE != null)
                        {
                            iObjectType = Convert.ToInt32(oManagePersonalFolderRule.personalFolderHeader.OBJECT_TYPE);
                        }
                        if (oManagePersonalFolderRule.personalFolderHeader.OBJECT_SUB_TYPE != null)
                        {
                            iObjectSubType = Convert.ToInt32(oManagePersonalFolderRule.personalFolderHeader.OBJECT_SUB_TYPE);
                        }
                        if (oManagePersonalFolderRule.personalFolderHeader.VIEW_MODE != null)
                        {
                            iViewMode = Convert.ToInt32(oManagePersonalFolderRule.personalFolderHeader.VIEW_MODE);
                        }
                    }
                    oMessageParms = new List<string>();
                    SqlStmts = new List<string>();
                    // Up to two statements are built in a fixed order: standard properties (type
                    // 1) first, custom properties (type 2) second. Later code reads the results by
                    // position under that same order. The standard query also takes the object
                    // type and the language-specific description column name.
                    if (sV2pPropertys.Length > 0)
                    {
                        oMessageParms.Add(iObjectType.ToString());
                        oMessageParms.Add(sV2pPropertys);
                        oMessageParms.Add(oTools.GetLanguageSpecificField("DESCRIPTION"));
                        SqlStmts.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_PERSONAL_FOLDER, (int)CEnumerator.PersonalFolder.SqlStatement.V2P_GET_OBJECT_PROPERTIES, oMessageParms));
                    }
                    if (sV3pCpropertys.Length > 0)
                    {
                        oMessageParms = new List<string>();
                        oMessageParms.Add(sV3pCpropertys);
                        SqlStmts.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_CUSTOM_OBJECT, (int)CEnumerator.CustomObject.SqlStatement.I95_GET_CHAR_DETAILS_NAMES, oMessageParms));
                    }
                    oTableName = new DataSet();
                    oTableName = oGetDB.GetData(SqlStmts);
                    // When any property ID was requested, the first result table must have rows,
                    // or message 64 is added and the method fails. Only Tables[0] is checked here,
                    // so with both kinds requested the custom table is not checked at this point.
                    if (sV2pPropertys.Length > 0 || sV3pCpropertys.Length > 0)
                    {
                        if (oTableName == null || oTableName.Tables.Count < 1 || oTableName.Tables[0].Rows.Count < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_PERSONAL_FOLDER, 64), sMessage, 27, Convert.ToInt32(oManagePersonalFolderRule.personalFolderHeader.FOLDER_ID), "", 1, null, CEnumerator.MessageType.Error);
                            return oReturnCode;
                        }
                    }
                    oMessageParms = new List<string>();
                    // A request without FOLDER_ID passes "-1", so the rule-details query runs with
                    // that value as its folder parameter. The three language-specific column names
                    // let the query return localized description, display name and LOV text.
                    oMessageParms.Add(oManagePersonalFolderRule.personalFolderHeader.FOLDER_ID?.ToString() ?? "-1");
                    oMessageParms.Add(oTools.GetLanguageSpecificField("DESCRIPTION"));
                    oMessageParms.Add(oTools.GetLanguageSpecificField("DISPLAY_FIELD_NAME"));
                    oMessageParms.Add(oTools.GetLanguageSpecificField("LOV_VALUE"));
                    oTableStructures = new DataSet();
                    oTableStructures = oGetDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_PERSONAL_FOLDER, (int)CEnumerator.PersonalFolder.SqlStatement.ILG_GET_RULE_DETAILS, oMessageParms));
                    oObjectViewMode = new DataSet();
                    // All add, edit and delete changes are made on this copy, and oTableStructures
                    // is left as the query returned it.
                    oObjectViewMode = oTableStructures.Copy();
                    int index1;
                    if (oObjectViewMode != null && oObjectViewMode.Tables.Count > 0 && oObjectViewMode.Tables[0].Rows.Count > 0)
                    {
                        oPersonalFolderRuleSequenceNumber = new List<PersonalFolderRule>();
                        // Deletes come first. Every stored row whose PF_CRITERIA_ID matches a
                        // DELETE rule is removed, and AcceptChanges resets the table's row states
                        // afterwards. This block only runs when the stored table had rows.
                        oPersonalFolderRuleSequenceNumber = oPropertyID.Where(y => y.OPERATION_ID == (int)CEnumerator.CommonData.AutoSearch.DELETE).ToList();
                        if (oPersonalFolderRuleSequenceNumber != null)
                        {
                            for (index1 = 0; index1 < oPersonalFolderRuleSequenceNumber.Count(); index1++)
                            {
                                oPropertySeq = oObjectViewMode.Tables[0].Select("PF_CRITERIA_ID=" + oPersonalFolderRuleSequenceNumber[index1].PF_CRITERIA_ID);
                                if (oPropertySeq != null)
                                {
                                    for (index = 0; index < oPropertySeq.Length; index++)
                                    {
                                        oObjectViewMode.Tables[0].Rows.Remove(oPropertySeq[index]);
                                    }
                                    oObjectViewMode.Tables[0].AcceptChanges();
                                }
                                // Set once per DELETE rule, even when no stored row matched. It
                                // later lets a rule set that ends up with no criteria text clear
                                // RULE_INTERNAL instead of leaving the old value.
                                bRuleDeleted = true;
                            }
                        }
                    }
                    oPersonalFolderOprerator = new List<PersonalFolderRule>();
                    // Adds come second. Each ADD rule becomes a new row of the same table, filled
                    // from the request, enriched with metadata from oTableName and then
                    // value-checked. NewRow needs Tables[0] to exist even when the stored query
                    // returned no rows.
                    oPersonalFolderOprerator = oPropertyID.Where(y => y.OPERATION_ID == (int)CEnumerator.CommonData.AutoSearch.ADD).ToList();
                    if (oPersonalFolderOprerator != null)
                    {
                        DataRow newDataRow;
                        for (index1 = 0; index1 < oPersonalFolderOprerator.Count(); index1++)
                        {
                            // iIndex is reset for each rule and goes up only after the standard
                            // block, and only when sV2pPropertys is non-empty. Example: with both
                            // kinds requested, standard metadata is read from table 0 and custom
                            // from table 1. With only custom IDs, custom metadata is read from
                            // table 0.
                            iIndex = 0;
                            newDataRow = oObjectViewMode.Tables[0].NewRow();
                            newDataRow["SL_NO"] = oPersonalFolderOprerator[index1].SL_NO;
                            newDataRow["OPERATOR"] = oPersonalFolderOprerator[index1].OPERATOR;
                            newDataRow["PROPERTY_ID"] = oPersonalFolderOprerator[index1].PROPERTY_ID;
                            newDataRow["PROPERTY_TYPE"] = oPersonalFolderOprerator[index1].PROPERTY_TYPE;
                            // The optional text fields are copied only when non-empty, so an
                            // absent value stays DBNull in the row. The later checks read these
                            // columns through ToString, which treats DBNull and an empty string
                            // alike.
                            if (!string.IsNullOrEmpty(oPersonalFolderOprerator[index1].PROPERTY_VALUE))
                            {
                                newDataRow["PROPERTY_VALUE"] = oPersonalFolderOprerator[index1].PROPERTY_VALUE;
                            }
                            if (!string.IsNullOrEmpty(oPersonalFolderOprerator[index1].CONDITION1))
                            {
                                newDataRow["CONDITION1"] = oPersonalFolderOprerator[index1].CONDITION1;
                            }
                            if (!string.IsNullOrEmpty(oPersonalFolderOprerator[index1].CONDITION2))
                            {
                                newDataRow["CONDITION2"] = oPersonalFolderOprerator[index1].CONDITION2;
                            }
                            if (!string.IsNullOrEmpty(oPersonalFolderOprerator[index1].CONDITION3))
                            {
                                newDataRow["CONDITION3"] = oPersonalFolderOprerator[index1].CONDITION3;
                            }
                            if (sV2pPropertys.Length > 0)
                            {
                                if (oPersonalFolderOprerator[index1].PROPERTY_TYPE == 1)
                                {
                                    // The metadata row is matched on PROPERTY_ID. If none matches,
                                    // the new row is still added below, but without alias, field,
                                    // data type or value validation.
                                    oPropertieRow = oTableName.Tables[iIndex].Select("PROPERTY_ID=" + oPersonalFolderOprerator[index1].PROPERTY_ID);
                                    if (oPropertieRow != null && oPropertieRow.Length > 0)
                                    {
                                        newDataRow["TABLE_ALIAS"] = oPropertieRow[0]["TABLE_ALIAS"];
                                        // GENEALOGY_STRING is swapped for GEN_STR_DISP_STYLE_CODE
                                        // on the same alias. Example: alias "D" gives FIELD_NAME
                                        // "D.GEN_STR_DISP_STYLE_CODE". The same swap is made in
                                        // the edit block and again in the main loop, so stored
                                        // rows get it as well.
                                        if (oPropertieRow[0]["PROPERTY_NAME"].ToString().Equals("GENEALOGY_STRING"))
                                        {
                                            newDataRow["FIELD_NAME"] = oPropertieRow[0]["TABLE_ALIAS"] + "." + "GEN_STR_DISP_STYLE_CODE";

                                            newDataRow["PROPERTY_NAME"] = "GEN_STR_DISP_STYLE_CODE";
                                        }
                                        else
                                        {
                                            newDataRow["FIELD_NAME"] = oPropertieRow[0]["FIELD_NAME"];
                                            newDataRow["PROPERTY_NAME"] = oPropertieRow[0]["PROPERTY_NAME"];
                                        }

                                        // This exact-match expression has its CONVERT style
                                        // argument changed from 126 to 111. That text contains
                                        // "126" only once, so Replace touches nothing else in it.
                                        // The same rewrite is repeated for edited rows and again
                                        // in the main loop.
                                        if (oPropertieRow[0]["FIELD_NAME"].ToString().Equals("CONVERT(char(10), ISNULL(ISNULL(WD.NEXT_MAND_DATE,WD.FORECAST_FINISH_DATE),WD.PLAN_FINISH_DATE), 126)"))
                                        {
                                            newDataRow["FIELD_NAME"] = oPropertieRow[0]["FIELD_NAME"].ToString().Replace("126", "111");
                                        }
                                        newDataRow["DATA_TYPE"] = oPropertieRow[0]["DATA_TYPE"];

                                        if (oPropertieRow[0]["KEY_FIELD_NAME"] != DBNull.Value)
                                        {
                                            newDataRow["KEY_FIELD_NAME"] = oPropertieRow[0]["KEY_FIELD_NAME"];
                                        }

                                        if (oPropertieRow[0]["LOV_TYPE"] != DBNull.Value)
                                        {
                                            newDataRow["LOV_TYPE"] = oPropertieRow[0]["LOV_TYPE"];
                                        }
                                        // PROPERTY_DESCRIPTION is the name the main loop later
                                        // puts into messages 47, 31, 32 and 58 for this row.
                                        newDataRow["PROPERTY_DESCRIPTION"] = oPropertieRow[0]["DESCRIPTION"];


                                        bFlagInterval = true;
                                        bCritter = true;
                                        // The value is checked against the metadata DATA_TYPE and
                                        // the request OPERATOR. A failure adds a message and
                                        // clears vbVaild but does not stop the loop, so every bad
                                        // ADD rule is reported in one pass. The check at the
                                        // vbVaild test then ends the call.
                                        IsValidPropertyValue(oPersonalFolderOprerator[index1].PROPERTY_VALUE, Convert.ToInt32(oPropertieRow[0]["DATA_TYPE"]), Convert.ToInt32(oPersonalFolderOprerator[index1].OPERATOR), ref bFlagInterval, ref bCritter);

                                        if (!bFlagInterval)
                                        {
                                            oMessageParms = new List<string>();

                                            oMessageParms.Add(oPropertieRow[0]["DESCRIPTION"].ToString());
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_PERSONAL_FOLDER, 46, oMessageParms), sMessage, 27, Convert.ToInt32(oManagePersonalFolderRule.personalFolderHeader.FOLDER_ID), "", 1, null, CEnumerator.MessageType.Error);
                                            vbVaild = false;
                                        }
                                        if (!bCritter)
                                        {
                                            oMessageParms = new List<string>();
                                            oMessageParms.Add(oPropertieRow[0]["DESCRIPTION"].ToString());
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_PERSONAL_FOLDER, 47, oMessageParms), sMessage, 27, Convert.ToInt32(oManagePersonalFolderRule.personalFolderHeader.FOLDER_ID), "", 1, null, CEnumerator.MessageType.Error);
                                            vbVaild = false;
                                        }
                                    }
                                }
                                iIndex++;
                            }
                            if (sV3pCpropertys.Length > 0)
                            {
                                if (oPersonalFolderOprerator[index1].PROPERTY_TYPE == 2)
                                {
                                    // Custom properties are matched on CHAR_ID. FIELD_NAME is
                                    // qualified with the CUSTOM_OBJECT_CHAR_DETAILS table name,
                                    // and CHAR_NAME becomes the description. No KEY_FIELD_NAME is
                                    // set for custom rows, so the main loop always uses their
                                    // display value and field.
                                    oPropertySeq = oTableName.Tables[iIndex].Select("CHAR_ID=" + oPersonalFolderOprerator[index1].PROPERTY_ID);
                                    if (oPropertySeq != null && oPropertySeq.Length > 0)
                                    {
                                        newDataRow["TABLE_ALIAS"] = "CUSTOM_OBJECT_CHAR_DETAILS";
                                        newDataRow["FIELD_NAME"] = "CUSTOM_OBJECT_CHAR_DETAILS." + oPropertySeq[0]["FIELD_NAME"].ToString();
                                        newDataRow["PROPERTY_NAME"] = oPropertySeq[0]["FIELD_NAME"];
                                        newDataRow["DATA_TYPE"] = oPropertySeq[0]["DATA_TYPE"];
                                        newDataRow["PROPERTY_DESCRIPTION"] = oPropertySeq[0]["CHAR_NAME"];
                                        if (oPropertySeq[0]["LOV_TYPE"] != DBNull.Value)
                                        {
                                            newDataRow["LOV_TYPE"] = oPropertySeq[0]["LOV_TYPE"];
                                        }

                                        bFlagInterval = true;
                                        bCritter = true;
                                        // For a custom LOV type 1 property, IsValidPropertyValue
                                        // is skipped. The only rule is that a value must be given
                                        // unless the operator is IsNull or NULL. Example: Equal
                                        // with an empty value clears bFlagInterval and produces
                                        // message 46.
                                        if (oPropertySeq[0]["LOV_TYPE"] != DBNull.Value && Convert.ToInt32(oPropertySeq[0]["LOV_TYPE"]) == 1)
                                        {
                                            if (Convert.ToInt32(oPersonalFolderOprerator[index1].OPERATOR) != (int)CEnumerator.PersonalFolder.Operator.IsNull
                                                    && Convert.ToInt32(oPersonalFolderOprerator[index1].OPERATOR) != (int)CEnumerator.PersonalFolder.Operator.NULL
                                                    &&
                                                    string.IsNullOrEmpty(oPersonalFolderOprerator[index1].PROPERTY_VALUE))
                                            {
                                                bFlagInterval = false;
                                            }
                                        }
                                        else
                                        {
                                            IsValidPropertyValue(oPersonalFolderOprerator[index1].PROPERTY_VALUE, Convert.ToInt32(oPropertySeq[0]["DATA_TYPE"]), Convert.ToInt32(oPersonalFolderOprerator[index1].OPERATOR), ref bFlagInterval, ref bCritter);
                                        }
                                        if (!bFlagInterval)
                                        {
                                            oMessageParms = new List<string>();
                                            oMessageParms.Add(oPropertySeq[0]["CHAR_NAME"].ToString());
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_PERSONAL_FOLDER, 46, oMessageParms), sMessage, 27, Convert.ToInt32(oManagePersonalFolderRule.personalFolderHeader.FOLDER_ID), "", 1, null, CEnumerator.MessageType.Error);
                                            vbVaild = false;
                                        }
                                        if (!bCritter)
                                        {
                                            oMessageParms = new List<string>();
                                            oMessageParms.Add(oPropertySeq[0]["CHAR_NAME"].ToString());
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_PERSONAL_FOLDER, 47, oMessageParms), sMessage, 27, Convert.ToInt32(oManagePersonalFolderRule.personalFolderHeader.FOLDER_ID), "", 1, null, CEnumerator.MessageType.Error);
                                            vbVaild = false;
                                        }
                                    }
                                }

                            }
                            // The row is appended whether or not a metadata row matched.
                            // AcceptChanges runs once after all ADD rules have been added.
                            oObjectViewMode.Tables[0].Rows.Add(newDataRow);
                        }
                        oObjectViewMode.AcceptChanges();
                    }
                    oPersonalFolderRuleSequenceNumberWithFieldsChange = new List<PersonalFolderRule>();
                    // Edits come last, so they see the deletions and additions already made. Each
                    // EDIT rule finds its stored row by PF_CRITERIA_ID and overwrites only the
                    // fields the request sets to non-null values. An EDIT rule with no matching
                    // row changes nothing.
                    oPersonalFolderRuleSequenceNumberWithFieldsChange = oPropertyID.Where(y => y.OPERATION_ID == (int)CEnumerator.CommonData.AutoSearch.EDIT).ToList();
                    if (oPersonalFolderRuleSequenceNumberWithFieldsChange != null)
                    {
                        for (int i = 0; i < oPersonalFolderRuleSequenceNumberWithFieldsChange.Count(); i++)
                        {
                            // iIndex is reset per rule and follows the same positional rule as in
                            // the add block.
                            iIndex = 0;
                            oPropertySeq = oObjectViewMode.Tables[0].Select("PF_CRITERIA_ID=" + oPersonalFolderRuleSequenceNumberWithFieldsChange[i].PF_CRITERIA_ID);
                            if (oPropertySeq != null && oPropertySeq.Length > 0)
                            {
                                if (oPersonalFolderRuleSequenceNumberWithFieldsChange[i].CONDITION1 != null)
                                {
                                    oPropertySeq[0]["CONDITION1"] = oPersonalFolderRuleSequenceNumberWithFieldsChange[i].CONDITION1;
                                }

                                if (oPersonalFolderRuleSequenceNumberWithFieldsChange[i].CONDITION2 != null)
                                {
                                    oPropertySeq[0]["CONDITION2"] = oPersonalFolderRuleSequenceNumberWithFieldsChange[i].CONDITION2;
                                }

                                if (oPersonalFolderRuleSequenceNumberWithFieldsChange[i].CONDITION3 != null)
                                {
                                    oPropertySeq[0]["CONDITION3"] = oPersonalFolderRuleSequenceNumberWithFieldsChange[i].CONDITION3;
                                }
                                if (oPersonalFolderRuleSequenceNumberWithFieldsChange[i].OPERATOR != null)
                                {
                                    oPropertySeq[0]["OPERATOR"] = oPersonalFolderRuleSequenceNumberWithFieldsChange[i].OPERATOR;
                                }

                                if (oPersonalFolderRuleSequenceNumberWithFieldsChange[i].PROPERTY_VALUE != null)
                                {
                                    oPropertySeq[0]["PROPERTY_VALUE"] = oPersonalFolderRuleSequenceNumberWithFieldsChange[i].PROPERTY_VALUE;
                                }

                                if (oPersonalFolderRuleSequenceNumberWithFieldsChange[i].PROPERTY_KEY_VALUE != null)
                                {
                                    oPropertySeq[0]["PROPERTY_KEY_VALUE"] = oPersonalFolderRuleSequenceNumberWithFieldsChange[i].PROPERTY_KEY_VALUE;
                                }

                                if (oPersonalFolderRuleSequenceNumberWithFieldsChange[i].SL_NO != null)
                                {
                                    oPropertySeq[0]["SL_NO"] = oPersonalFolderRuleSequenceNumberWithFieldsChange[i].SL_NO;
                                }

                                // Changing the property of a rule requires its PROPERTY_TYPE as
                                // well. Without it, message 26 is added and the method fails at
                                // once, before any further rule is looked at.
                                if (oPersonalFolderRuleSequenceNumberWithFieldsChange[i].PROPERTY_ID != null)
                                {
                                    oPropertySeq[0]["PROPERTY_ID"] = oPersonalFolderRuleSequenceNumberWithFieldsChange[i].PROPERTY_ID;
                                    if (oPersonalFolderRuleSequenceNumberWithFieldsChange[i].PROPERTY_TYPE != null)
                                        oPropertySeq[0]["PROPERTY_TYPE"] = oPersonalFolderRuleSequenceNumberWithFieldsChange[i].PROPERTY_TYPE;
                                    else
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_PERSONAL_FOLDER, 26), sMessage, 27, Convert.ToInt32(oManagePersonalFolderRule.personalFolderHeader.FOLDER_ID), "", 1, null, CEnumerator.MessageType.Error);
                                        return oReturnCode;
                                    }
                                }
                                if (sV2pPropertys.Length > 0)
                                {

                                    // A null PROPERTY_TYPE in the request makes this comparison
                                    // false. An edit that does not resend the property type
                                    // therefore skips the metadata refresh and revalidation. When
                                    // PROPERTY_TYPE is given but PROPERTY_ID is not, the lookup
                                    // falls back to the row's stored PROPERTY_ID.
                                    if (oPersonalFolderRuleSequenceNumberWithFieldsChange[i].PROPERTY_TYPE == 1)
                                    {
                                        oPropertieRow = oTableName.Tables[iIndex]
                                            .Select("PROPERTY_ID=" +
                                                    (oPersonalFolderRuleSequenceNumberWithFieldsChange[i].PROPERTY_ID ??
                                                     oPropertySeq[0]["PROPERTY_ID"]));
                                        if (oPropertieRow != null && oPropertieRow.Length > 0)
                                        {
                                            oPropertySeq[0]["TABLE_ALIAS"] = oPropertieRow[0]["TABLE_ALIAS"];
                                            if (oPropertieRow[0]["PROPERTY_NAME"].ToString().Equals("GENEALOGY_STRING"))
                                            {
                                                oPropertySeq[0]["FIELD_NAME"] = oPropertieRow[0]["TABLE_ALIAS"] + "." +
                                                                                "GEN_STR_DISP_STYLE_CODE";

                                                oPropertySeq[0]["PROPERTY_NAME"] = "GEN_STR_DISP_STYLE_CODE";
                                            }
                                            else
                                            {
                                                oPropertySeq[0]["FIELD_NAME"] = oPropertieRow[0]["FIELD_NAME"];
                                                oPropertySeq[0]["PROPERTY_NAME"] = oPropertieRow[0]["PROPERTY_NAME"];
                                            }

                                            if (oPropertieRow[0]["FIELD_NAME"].ToString()
                                                .Equals(
                                                    "CONVERT(char(10), ISNULL(ISNULL(WD.NEXT_MAND_DATE,WD.FORECAST_FINISH_DATE),WD.PLAN_FINISH_DATE), 126)"))
                                            {
                                                oPropertySeq[0]["FIELD_NAME"] = oPropertieRow[0]["FIELD_NAME"].ToString()
                                                    .Replace("126", "111");
                                            }

                                            oPropertySeq[0]["DATA_TYPE"] = oPropertieRow[0]["DATA_TYPE"];
                                            if (oPropertieRow[0]["KEY_FIELD_NAME"] != DBNull.Value)
                                            {
                                                oPropertySeq[0]["KEY_FIELD_NAME"] = oPropertieRow[0]["KEY_FIELD_NAME"];

                                            }

                                            else if (oPropertieRow[0]["KEY_FIELD_NAME"] == DBNull.Value &&
                                                     oPropertySeq[0]["KEY_FIELD_NAME"] != DBNull.Value)
                                            {

                                                oPropertySeq[0]["KEY_FIELD_NAME"] = null;
                                            }

                                            if (oPropertieRow[0]["LOV_TYPE"] != DBNull.Value)
                                            {
                                                oPropertySeq[0]["LOV_TYPE"] = oPropertieRow[0]["LOV_TYPE"];
                                            }

                                            oPropertySeq[0]["PROPERTY_DESCRIPTION"] = oPropertieRow[0]["DESCRIPTION"];

                                            bFlagInterval = true;
                                            bCritter = true;


                                            // The value to check is the request value when it is
                                            // non-empty, otherwise the row's stored value, and
                                            // otherwise "". Example: request "" and stored "ABC"
                                            // give "ABC". The operator below follows the same
                                            // rule: the request's operator when given, else the
                                            // stored one.
                                            sPropertyValue = string.IsNullOrEmpty(oPersonalFolderRuleSequenceNumberWithFieldsChange[i].PROPERTY_VALUE) ? oPropertySeq[0]["PROPERTY_VALUE"] != DBNull.Value ? oPropertySeq[0]["PROPERTY_VALUE"].ToString() : "" : oPersonalFolderRuleSequenceNumberWithFieldsChange[i].PROPERTY_VALUE;

                                            IsValidPropertyValue(sPropertyValue, Convert.ToInt32(oPropertieRow[0]["DATA_TYPE"]),
                                                oPersonalFolderRuleSequenceNumberWithFieldsChange[i]
                                                    .OPERATOR == null
                                                ? Convert.ToInt32(oPropertySeq[0]["OPERATOR"])
                                                : Convert.ToInt32(oPersonalFolderRuleSequenceNumberWithFieldsChange[i]
                                                    .OPERATOR),
                                                ref bFlagInterval, ref bCritter);

                                            if (!bFlagInterval)
                                            {
                                                oMessageParms = new List<string>();
                                                oMessageParms.Add(oPropertieRow[0]["DESCRIPTION"].ToString());
                                                moBaton.Messages.Add(
                                                    CMsgManager.GetMessage(CEnumerator.Modules.BIZ_PERSONAL_FOLDER, 46,
                                                        oMessageParms), sMessage, 27,
                                                    Convert.ToInt32(oManagePersonalFolderRule.personalFolderHeader
                                                        .FOLDER_ID), "", 1, null,
                                                    CEnumerator.MessageType.Error);
                                                vbVaild = false;
                                            }

                                            if (!bCritter)
                                            {
                                                oMessageParms = new List<string>();
                                                oMessageParms.Add(oPropertieRow[0]["DESCRIPTION"].ToString());
                                                moBaton.Messages.Add(
                                                    CMsgManager.GetMessage(CEnumerator.Modules.BIZ_PERSONAL_FOLDER, 47,
                                                        oMessageParms), sMessage, 27,
                                                    Convert.ToInt32(oManagePersonalFolderRule.personalFolderHeader
                                                        .FOLDER_ID), "", 1, null,
                                                    CEnumerator.MessageType.Error);
                                                vbVaild = false;
                                            }
                                        }
                                    }
                                    iIndex++;
                                }
                                if (sV3pCpropertys.Length > 0)
                                {
                                    if (oPersonalFolderRuleSequenceNumberWithFieldsChange[i].PROPERTY_TYPE == 2)
                                    {
                                        oPropertieRow = oTableName.Tables[iIndex].Select("CHAR_ID=" +
                                                                                         (oPersonalFolderRuleSequenceNumberWithFieldsChange[i]
                                                                                              .PROPERTY_ID ??
                                                                                          oPropertySeq[0][
                                                                                              "PROPERTY_ID"]));
                                        if (oPropertieRow != null && oPropertieRow.Length > 0)
                                        {
                                            // Custom metadata overwrites alias, field, name, data
                                            // type and description. LOV_TYPE is overwritten only
                                            // when the new metadata has one, so an older LOV_TYPE
                                            // can remain on the row.
                                            oPropertySeq[0]["TABLE_ALIAS"] = "CUSTOM_OBJECT_CHAR_DETAILS";
                                            oPropertySeq[0]["FIELD_NAME"] = "CUSTOM_OBJECT_CHAR_DETAILS." +
                                                                            oPropertieRow[0]["FIELD_NAME"].ToString();
                                            oPropertySeq[0]["PROPERTY_NAME"] = oPropertieRow[0]["FIELD_NAME"];
                                            oPropertySeq[0]["DATA_TYPE"] = oPropertieRow[0]["DATA_TYPE"];


                                            if (oPropertieRow[0]["LOV_TYPE"] != DBNull.Value)
                                            {
                                                oPropertySeq[0]["LOV_TYPE"] = oPropertieRow[0]["LOV_TYPE"];
                                            }
                                            oPropertySeq[0]["PROPERTY_DESCRIPTION"] = oPropertieRow[0]["CHAR_NAME"];

                                            bFlagInterval = true;
                                            bCritter = true;
                                            sPropertyValue = string.IsNullOrEmpty(oPersonalFolderRuleSequenceNumberWithFieldsChange[i].PROPERTY_VALUE) ? oPropertySeq[0]["PROPERTY_VALUE"] != DBNull.Value ? oPropertySeq[0]["PROPERTY_VALUE"].ToString() : "" : oPersonalFolderRuleSequenceNumberWithFieldsChange[i].PROPERTY_VALUE;
                                            // This check reads LOV_TYPE and OPERATOR from the row,
                                            // which already holds any values the request changed
                                            // above. The value falls back to the stored value as
                                            // in the standard branch.
                                            if (
                                                oPropertySeq[0]["LOV_TYPE"] != DBNull.Value &&
                                                Convert.ToInt32(oPropertySeq[0]["LOV_TYPE"]) == 1)
                                            {
                                                if (Convert.ToInt32(oPropertySeq[0]["OPERATOR"]) !=
                                                    (int)CEnumerator.PersonalFolder.Operator.IsNull &&
                                                    Convert.ToInt32(oPropertySeq[0]["OPERATOR"]) !=
                                                    (int)CEnumerator.PersonalFolder.Operator.NULL && string.IsNullOrEmpty(
                                                        sPropertyValue))
                                                {
                                                    bFlagInterval = false;
                                                }
                                            }
                                            else
                                            {
                                                IsValidPropertyValue(
                                                    sPropertyValue,
                                                    Convert.ToInt32(oPropertySeq[0]["DATA_TYPE"]),
                                                    Convert.ToInt32(oPropertySeq[0]["OPERATOR"]),
                                                    ref bFlagInterval, ref bCritter);
                                            }

                                            if (!bFlagInterval)
                                            {
                                                oMessageParms = new List<string>();
                                                oMessageParms.Add(oPropertieRow[0]["CHAR_NAME"].ToString());
                                                moBaton.Messages.Add(
                                                    CMsgManager.GetMessage(CEnumerator.Modules.BIZ_PERSONAL_FOLDER, 46,
                                                        oMessageParms), sMessage, 27,
                                                    Convert.ToInt32(oManagePersonalFolderRule.personalFolderHeader
                                                        .FOLDER_ID), "", 1, null,
                                                    CEnumerator.MessageType.Error);
                                                vbVaild = false;
                                            }

                                            if (!bCritter)
                                            {
                                                oMessageParms = new List<string>();
                                                oMessageParms.Add(oPropertieRow[0]["CHAR_NAME"].ToString());
                                                moBaton.Messages.Add(
                                                    CMsgManager.GetMessage(CEnumerator.Modules.BIZ_PERSONAL_FOLDER, 47,
                                                        oMessageParms), sMessage, 27,
                                                    Convert.ToInt32(oManagePersonalFolderRule.personalFolderHeader
                                                        .FOLDER_ID), "", 1, null,
                                                    CEnumerator.MessageType.Error);
                                                vbVaild = false;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Any value error from the add or edit passes ends the call here, before the
                    // rows are sorted or any criteria text is built.
                    if (!vbVaild)
                    {
                        return oReturnCode;
                    }

                    // SL_NO must be unique across all rows after the changes. A null SL_NO is
                    // converted to 0, so two rows without a number count as duplicates. Example:
                    // SL_NO 1, 2 and 2 give 2 distinct values for 3 rows, so message 40 is added
                    // and the method fails.
                    if (oObjectViewMode.Tables[0].AsEnumerable().Select(row => Convert.ToInt32(row.Field<int?>("SL_NO")))
                            .Distinct().Count() != oObjectViewMode.Tables[0].Rows.Count)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_PERSONAL_FOLDER, 40), sMessage, 27, Convert.ToInt32(oManagePersonalFolderRule.personalFolderHeader.FOLDER_ID), "", 1, null, CEnumerator.MessageType.Error);
                        return oReturnCode;
                    }

                    // A copy of the rows ordered by SL_NO is built and swapped into the data set.
                    // The criteria text built below and the first-row checks after the loop both
                    // rely on this order.
                    DataView view = new DataView();
                    view = oObjectViewMode.Tables[0].DefaultView;
                    view.Sort = "SL_NO asc";
                    DataTable dtSorted = new DataTable();
                    dtSorted = view.ToTable();
                    oObjectViewMode.Tables.RemoveAt(0);
                    oObjectViewMode.Tables.Add(dtSorted);
                    oObjectViewMode.Tables.RemoveAt(0);
                    oObjectViewMode.Tables.Add(dtSorted);
                    // For each row the loop checks the property type, operator and conditions, and
                    // may rewrite the operator, field or value in place. It then picks the field
                    // and value to use and appends one fragment to sRuleInternal. Some violations
                    // return at once, while others only set the flags reported after the loop.
                    for (index = 0; index < oObjectViewMode.Tables[0].Rows.Count; index++)
                    {
                        bCurrentDateValue = false;
                        // Any property type other than custom or standard sets the flag that is
                        // reported once as message 19 after the loop.
                        if (Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["PROPERTY_TYPE"]) != (int)CEnumerator.PersonalFolder.PropertyType.CustomProperty
                            && Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["PROPERTY_TYPE"]) != (int)CEnumerator.PersonalFolder.PropertyType.StandardProperty)
                        {
                            bChckForPropertyType = true;
                        }
                        // Any operator outside this fourteen-item list sets the flag that is
                        // reported once as message 20 after the loop.
                        if (Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["OPERATOR"]) != (int)CEnumerator.PersonalFolder.Operator.Equal
                            && Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["OPERATOR"]) != (int)CEnumerator.PersonalFolder.Operator.GreaterOrEqual
                            && Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["OPERATOR"]) != (int)CEnumerator.PersonalFolder.Operator.GreaterThan
                            && Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["OPERATOR"]) != (int)CEnumerator.PersonalFolder.Operator.Like
                            && Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["OPERATOR"]) != (int)CEnumerator.PersonalFolder.Operator.LessOrEqual
                            && Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["OPERATOR"]) != (int)CEnumerator.PersonalFolder.Operator.LessThan
                            && Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["OPERATOR"]) != (int)CEnumerator.PersonalFolder.Operator.NotEqual
                            && Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["OPERATOR"]) != (int)CEnumerator.PersonalFolder.Operator.NotLike
                            && Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["OPERATOR"]) != (int)CEnumerator.PersonalFolder.Operator.IN
                            && Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["OPERATOR"]) != (int)CEnumerator.PersonalFolder.Operator.NotIN
                            && Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["OPERATOR"]) != (int)CEnumerator.PersonalFolder.Operator.INorNULL
                            && Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["OPERATOR"]) != (int)CEnumerator.PersonalFolder.Operator.NotINorNULL
                            && Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["OPERATOR"]) != (int)CEnumerator.PersonalFolder.Operator.IsNull
                            && Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["OPERATOR"]) != (int)CEnumerator.PersonalFolder.Operator.NULL)
                        {
                            bChckForOperatorDateTime = true;
                        }
                        // CONDITION1 is compared after uppercasing and removing spaces, so it must
                        // read AND, OR, NOT, ANDNOT or ORNOT. Example: "and not" becomes "ANDNOT"
                        // and passes, while "XOR" sets the flag reported as message 21.
                        if (oObjectViewMode.Tables[0].Rows[index]["CONDITION1"].ToString().Length > 0
                            && !oObjectViewMode.Tables[0].Rows[index]["CONDITION1"].ToString().ToUpper().Replace(" ", string.Empty).Equals("AND")
                            && !oObjectViewMode.Tables[0].Rows[index]["CONDITION1"].ToString().ToUpper().Replace(" ", string.Empty).Equals("OR")
                            && !oObjectViewMode.Tables[0].Rows[index]["CONDITION1"].ToString().ToUpper().Replace(" ", string.Empty).Equals("NOT")

                            && !oObjectViewMode.Tables[0].Rows[index]["CONDITION1"].ToString().ToUpper().Replace(" ", string.Empty).Equals("ANDNOT")
                            && !oObjectViewMode.Tables[0].Rows[index]["CONDITION1"].ToString().ToUpper().Replace(" ", string.Empty).Equals("ORNOT"))
                        {
                            vbChckForConditionString = true;
                        }
                        // CONDITION2 may contain only '(' and CONDITION3 only ')'. Spaces count as
                        // other characters too, so "((" passes while "( (" sets the flag. With
                        // only brackets in these columns, the length comparison after the loop
                        // amounts to comparing bracket counts.
                        if (oObjectViewMode.Tables[0].Rows[index]["CONDITION2"].ToString().Length > 0)
                        {
                            if (
                                oObjectViewMode.Tables[0].Rows[index]["CONDITION2"].ToString().ToCharArray()
                                    .Count(x => !x.Equals('(')) > 0)
                            {
                                vbChckForConditionString = true;
                            }
                        }
                        if (oObjectViewMode.Tables[0].Rows[index]["CONDITION3"].ToString().Length > 0)
                        {
                            if (
                                oObjectViewMode.Tables[0].Rows[index]["CONDITION3"].ToString().ToCharArray()
                                    .Count(x => !x.Equals(')')) > 0)
                            {
                                vbChckForConditionString = true;

                            }
                        }
                        // A value containing "<<Current Date>>" anywhere makes FieldFormatter
                        // receive 126 instead of -1 for this row. The flag is reset at the start
                        // of each row, so it never carries over to the next one.
                        if (oObjectViewMode.Tables[0].Rows[index]["PROPERTY_VALUE"].ToString().Length > 0)
                        {
                            if (oObjectViewMode.Tables[0].Rows[index]["PROPERTY_VALUE"].ToString().Contains("<<Current Date>>"))
                            {
                                bCurrentDateValue = true;
                            }
                        }
                        // DATA_TYPE, or -1 when it is DBNull, is cast to DataTypes for
                        // FieldFormatter and passed as a plain number to EnumConverter.
                        if (oObjectViewMode.Tables[0].Rows[index]["DATA_TYPE"] != DBNull.Value)
                        {
                            iCriteriaID = Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["DATA_TYPE"]);
                        }
                        else
                        {
                            iCriteriaID = -1;
                        }
                        // For LOV type 1 properties, standard ones allow only Equal, NotEqual,
                        // IsNull and NULL. Custom ones also allow GreaterThan, GreaterOrEqual,
                        // Like and NotLike. Any other operator adds message 47 and fails the call
                        // at once.
                        if (oObjectViewMode.Tables[0].Rows[index]["LOV_TYPE"] != DBNull.Value)
                        {
                            if (Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["LOV_TYPE"]) == 1)
                            {
                                if (Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["PROPERTY_TYPE"]) == (int)CEnumerator.PersonalFolder.PropertyType.StandardProperty)
                                {
                                    if (Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["OPERATOR"]) != (int)CEnumerator.PersonalFolder.Operator.Equal
                                           && Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["OPERATOR"]) != (int)CEnumerator.PersonalFolder.Operator.NotEqual
                                           &&
                                           Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["OPERATOR"]) !=
                                           (int) CEnumerator.PersonalFolder.Operator.IsNull
                                           && Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["OPERATOR"]) != (int)CEnumerator.PersonalFolder.Operator.NULL)
                                    {
                                        oMessageParms = new List<string>();
                                        oMessageParms.Add(oObjectViewMode.Tables[0].Rows[index]["PROPERTY_DESCRIPTION"].ToString());
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_PERSONAL_FOLDER, 47, oMessageParms), sMessage, 27, Convert.ToInt32(oManagePersonalFolderRule.personalFolderHeader.FOLDER_ID), "", 1, null, CEnumerator.MessageType.Error);
                                        return oReturnCode;
                                    }
                                }
                                if (Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["PROPERTY_TYPE"]) == (int)CEnumerator.PersonalFolder.PropertyType.CustomProperty)
                                {
                                    if (Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["OPERATOR"]) != (int)CEnumerator.PersonalFolder.Operator.Equal
                                        && Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["OPERATOR"]) != (int)CEnumerator.PersonalFolder.Operator.NotEqual
                                        && Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["OPERATOR"]) != (int)CEnumerator.PersonalFolder.Operator.GreaterThan
                                        && Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["OPERATOR"]) != (int)CEnumerator.PersonalFolder.Operator.GreaterOrEqual
                                        && Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["OPERATOR"]) != (int)CEnumerator.PersonalFolder.Operator.Like
                                        && Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["OPERATOR"]) != (int)CEnumerator.PersonalFolder.Operator.NotLike
                                        && Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["OPERATOR"]) != (int)CEnumerator.PersonalFolder.Operator.IsNull
                                        && Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["OPERATOR"]) != (int)CEnumerator.PersonalFolder.Operator.NULL)
                                    {
                                        oMessageParms = new List<string>();
                                        oMessageParms.Add(oObjectViewMode.Tables[0].Rows[index]["PROPERTY_DESCRIPTION"].ToString());
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_PERSONAL_FOLDER, 47, oMessageParms), sMessage, 27, Convert.ToInt32(oManagePersonalFolderRule.personalFolderHeader.FOLDER_ID), "", 1, null, CEnumerator.MessageType.Error);
                                        return oReturnCode;
                                    }
                                    // Custom LOV comparisons are rewritten in place, wrapping the
                                    // field in commas and changing the value. Example: field F and
                                    // value 7 give field "',' + F + ','". The value becomes "%,7"
                                    // for GreaterThan or "7,%" for GreaterOrEqual. For Equal and
                                    // NotEqual it becomes ",7," with the operator switched to Like
                                    // or NotLike. Later steps see the rewritten operator.
                                    if (Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["OPERATOR"]) == (int)CEnumerator.PersonalFolder.Operator.GreaterThan)
                                    {
                                        oObjectViewMode.Tables[0].Rows[index]["FIELD_NAME"] = "',' + " + oObjectViewMode.Tables[0].Rows[index]["FIELD_NAME"] + " + " + "','";
                                        oObjectViewMode.Tables[0].Rows[index]["PROPERTY_VALUE"] = "%," + oObjectViewMode.Tables[0].Rows[index]["PROPERTY_VALUE"];
                                    }
                                    else if (Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["OPERATOR"]) == (int)CEnumerator.PersonalFolder.Operator.GreaterOrEqual)
                                    {
                                        oObjectViewMode.Tables[0].Rows[index]["FIELD_NAME"] = "',' + " + oObjectViewMode.Tables[0].Rows[index]["FIELD_NAME"] + " + " + "','";
                                        oObjectViewMode.Tables[0].Rows[index]["PROPERTY_VALUE"] = oObjectViewMode.Tables[0].Rows[index]["PROPERTY_VALUE"] + ",%";
                                    }
                                    else if (Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["OPERATOR"]) == (int)CEnumerator.PersonalFolder.Operator.Equal)
                                    {
                                        oObjectViewMode.Tables[0].Rows[index]["FIELD_NAME"] = "',' + " + oObjectViewMode.Tables[0].Rows[index]["FIELD_NAME"] + " + " + "','";
                                        oObjectViewMode.Tables[0].Rows[index]["PROPERTY_VALUE"] = "," + oObjectViewMode.Tables[0].Rows[index]["PROPERTY_VALUE"] + ",";
                                        oObjectViewMode.Tables[0].Rows[index]["OPERATOR"] = (int)CEnumerator.PersonalFolder.Operator.Like;
                                    }
                                    else if (Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["OPERATOR"]) == (int)CEnumerator.PersonalFolder.Operator.NotEqual)
                                    {
                                        oObjectViewMode.Tables[0].Rows[index]["FIELD_NAME"] = "',' + " + oObjectViewMode.Tables[0].Rows[index]["FIELD_NAME"] + " + " + "','";
                                        oObjectViewMode.Tables[0].Rows[index]["PROPERTY_VALUE"] = "," + oObjectViewMode.Tables[0].Rows[index]["PROPERTY_VALUE"] + ",";
                                        oObjectViewMode.Tables[0].Rows[index]["OPERATOR"] = (int)CEnumerator.PersonalFolder.Operator.NotLike;
                                    }

                                }
                            }
                        }
                        // The GENEALOGY_STRING swap is applied again here so that stored rows,
                        // which never passed through the add or edit blocks, also use
                        // GEN_STR_DISP_STYLE_CODE.
                        if (oObjectViewMode.Tables[0].Rows[index]["PROPERTY_NAME"].ToString().Equals("GENEALOGY_STRING"))
                        {
                            oObjectViewMode.Tables[0].Rows[index]["FIELD_NAME"] = oObjectViewMode.Tables[0].Rows[index]["TABLE_ALIAS"] + "." + "GEN_STR_DISP_STYLE_CODE";

                            oObjectViewMode.Tables[0].Rows[index]["PROPERTY_NAME"] = "GEN_STR_DISP_STYLE_CODE";
                        }
                        if (oObjectViewMode.Tables[0].Rows[index]["FIELD_NAME"].ToString().Equals("CONVERT(char(10), ISNULL(ISNULL(WD.NEXT_MAND_DATE,WD.FORECAST_FINISH_DATE),WD.PLAN_FINISH_DATE), 126)"))
                        {
                            oObjectViewMode.Tables[0].Rows[index]["FIELD_NAME"] = oObjectViewMode.Tables[0].Rows[index]["FIELD_NAME"].ToString().Replace("126", "111");
                        }
                        // The key column is used only when the row has both a PROPERTY_KEY_VALUE
                        // and a KEY_FIELD_NAME and the operator is Equal, NotEqual, IN or NotIN.
                        // Example: alias "X", key field "ID" and key value "12" give field "X.ID"
                        // and value "12". In every other case the display value and FIELD_NAME are
                        // used.
                        if (oObjectViewMode.Tables[0].Rows[index]["PROPERTY_KEY_VALUE"].ToString().Length > 0)
                        {
                            if (oObjectViewMode.Tables[0].Rows[index]["KEY_FIELD_NAME"].ToString().Length > 0)
                            {
                                if (Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["OPERATOR"]) == (int)CEnumerator.PersonalFolder.Operator.Equal || Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["OPERATOR"]) == (int)CEnumerator.PersonalFolder.Operator.NotEqual || Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["OPERATOR"]) == (int)CEnumerator.PersonalFolder.Operator.IN || Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["OPERATOR"]) == (int)CEnumerator.PersonalFolder.Operator.NotIN)
                                {
                                    // For these four property names the row's TABLE_ALIAS is
                                    // changed to ORIGIN before the key column name is put
                                    // together. The row itself keeps the new alias afterwards.
                                    if (oObjectViewMode.Tables[0].Rows[index]["PROPERTY_NAME"].ToString()=="DOC_ORIGIN" || oObjectViewMode.Tables[0].Rows[index]["PROPERTY_NAME"].ToString()== "ORGIN_NAME_CODE" || oObjectViewMode.Tables[0].Rows[index]["PROPERTY_NAME"].ToString()=="DISPLN_CODE" || oObjectViewMode.Tables[0].Rows[index]["PROPERTY_NAME"].ToString()=="ORIGIN_NAME")
                                    {
                                        oObjectViewMode.Tables[0].Rows[index]["TABLE_ALIAS"] = "ORIGIN";
                                    }
                                    sPropertyValue = oObjectViewMode.Tables[0].Rows[index]["PROPERTY_KEY_VALUE"].ToString();
                                    sKeyFiledName = oObjectViewMode.Tables[0].Rows[index]["TABLE_ALIAS"].ToString() + "." + oObjectViewMode.Tables[0].Rows[index]["KEY_FIELD_NAME"].ToString();
                                }
                                else
                                {
                                    sPropertyValue = oObjectViewMode.Tables[0].Rows[index]["PROPERTY_VALUE"].ToString();
                                    sKeyFiledName = oObjectViewMode.Tables[0].Rows[index]["FIELD_NAME"].ToString();
                                }
                            }
                            else
                            {
                                sPropertyValue = oObjectViewMode.Tables[0].Rows[index]["PROPERTY_VALUE"].ToString();
                                sKeyFiledName = oObjectViewMode.Tables[0].Rows[index]["FIELD_NAME"].ToString();
                            }
                        }
                        else
                        {
                            sPropertyValue = oObjectViewMode.Tables[0].Rows[index]["PROPERTY_VALUE"].ToString();
                            sKeyFiledName = oObjectViewMode.Tables[0].Rows[index]["FIELD_NAME"].ToString();
                        }

                        // The match is on sKeyFiledName, the field chosen above, not on the row's
                        // FIELD_NAME. For the two recipient columns only Equal and NotEqual are
                        // allowed, and any other operator adds message 31 and fails. The allowed
                        // ones are turned into Like and NotLike.
                        if (Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["PROPERTY_TYPE"]) == (int)CEnumerator.PersonalFolder.PropertyType.StandardProperty)
                        {
                            if (sKeyFiledName.Equals("DOC_CORRESPONDENCE.RECIPIENTS_TO"))
                            {
                                if (Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["OPERATOR"]) !=
                                    (int) CEnumerator.PersonalFolder.Operator.Equal &&
                                    Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["OPERATOR"]) !=
                                    (int) CEnumerator.PersonalFolder.Operator.NotEqual)
                                {
                                    oMessageParms = new List<string>();
                                    oMessageParms.Add(oObjectViewMode.Tables[0].Rows[index]["PROPERTY_DESCRIPTION"].ToString());
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_PERSONAL_FOLDER, 31, oMessageParms), sMessage, 27, Convert.ToInt32(oManagePersonalFolderRule.personalFolderHeader.FOLDER_ID), "", 1, null, CEnumerator.MessageType.Error);
                                    return oReturnCode;
                                }
                                if (Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["OPERATOR"]) == (int)CEnumerator.PersonalFolder.Operator.Equal)
                                {
                                    oObjectViewMode.Tables[0].Rows[index]["OPERATOR"] = (int)CEnumerator.PersonalFolder.Operator.Like;
                                }
                                else
                                if (Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["OPERATOR"]) == (int)CEnumerator.PersonalFolder.Operator.NotEqual)
                                {
                                    oObjectViewMode.Tables[0].Rows[index]["OPERATOR"] = (int)CEnumerator.PersonalFolder.Operator.NotLike;
                                }
                            }
                            else
                            if (sKeyFiledName.Equals("DOC_CORRESPONDENCE.RECIPIENTS_CC"))
                            {
                                if (Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["OPERATOR"]) !=
                                    (int) CEnumerator.PersonalFolder.Operator.Equal &&
                                    Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["OPERATOR"]) !=
                                    (int) CEnumerator.PersonalFolder.Operator.NotEqual)
                                {
                                    oMessageParms = new List<string>();
                                    oMessageParms.Add(oObjectViewMode.Tables[0].Rows[index]["PROPERTY_DESCRIPTION"].ToString());
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_PERSONAL_FOLDER, 31, oMessageParms), sMessage, 27, Convert.ToInt32(oManagePersonalFolderRule.personalFolderHeader.FOLDER_ID), "", 1, null, CEnumerator.MessageType.Error);
                                    return oReturnCode;
                                }
                                if (Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["OPERATOR"]) == (int)CEnumerator.PersonalFolder.Operator.Equal)
                                {
                                    oObjectViewMode.Tables[0].Rows[index]["OPERATOR"] = (int)CEnumerator.PersonalFolder.Operator.Like;
                                }
                                else
                                if (Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["OPERATOR"]) == (int)CEnumerator.PersonalFolder.Operator.NotEqual)
                                {
                                    oObjectViewMode.Tables[0].Rows[index]["OPERATOR"] = (int)CEnumerator.PersonalFolder.Operator.NotLike;
                                }
                            }
                        }


                        // PARENT_WBS_LEVEL needs a key value; a missing one adds message 58 and
                        // the loop goes on. Its operator must be Equal, NotEqual, IN or NotIN, or
                        // message 47 is added and the call fails at once.
                        if (Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["PROPERTY_TYPE"]) == (int)CEnumerator.PersonalFolder.PropertyType.StandardProperty
                            && oObjectViewMode.Tables[0].Rows[index]["PROPERTY_NAME"].ToString().Equals("PARENT_WBS_LEVEL"))
                        {
                            if (oObjectViewMode.Tables[0].Rows[index]["PROPERTY_KEY_VALUE"].ToString().Length <= 0)
                            {
                                oMessageParms = new List<string>();
                                oMessageParms.Add(oObjectViewMode.Tables[0].Rows[index]["PROPERTY_DESCRIPTION"].ToString());
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_PERSONAL_FOLDER, 58, oMessageParms), sMessage, 27, Convert.ToInt32(oManagePersonalFolderRule.personalFolderHeader.FOLDER_ID), "", 1, null, CEnumerator.MessageType.Error);
                                vbVaild = false;
                            }
                            if (Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["OPERATOR"]) != (int)CEnumerator.PersonalFolder.Operator.Equal
                                    && Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["OPERATOR"]) != (int)CEnumerator.PersonalFolder.Operator.NotEqual
                                    && Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["OPERATOR"]) != (int)CEnumerator.PersonalFolder.Operator.IN
                                    && Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["OPERATOR"]) != (int)CEnumerator.PersonalFolder.Operator.NotIN)
                            {
                                oMessageParms = new List<string>();
                                oMessageParms.Add(oObjectViewMode.Tables[0].Rows[index]["PROPERTY_DESCRIPTION"].ToString());
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_PERSONAL_FOLDER, 47, oMessageParms), sMessage, 27, Convert.ToInt32(oManagePersonalFolderRule.personalFolderHeader.FOLDER_ID), "", 1, null, CEnumerator.MessageType.Error);
                                return oReturnCode;
                            }
                        }
                        // IN and NotIN lists are capped at 25 entries, counted as commas plus one.
                        // Example: "1,2,3" counts 3, while 26 comma-separated values add message
                        // 32 and fail the call. An empty value still counts as 1.
                        if (Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["OPERATOR"]) == (int)CEnumerator.PersonalFolder.Operator.IN
                            || Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["OPERATOR"]) == (int)CEnumerator.PersonalFolder.Operator.NotIN)
                        {

                            if (sPropertyValue.Split(',').Length > 25)
                            {
                                oMessageParms = new List<string>();
                                oMessageParms.Add(oObjectViewMode.Tables[0].Rows[index]["PROPERTY_DESCRIPTION"].ToString());
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_PERSONAL_FOLDER, 32, oMessageParms), sMessage,
                                    27, Convert.ToInt32(oManagePersonalFolderRule.personalFolderHeader.FOLDER_ID), "", 1, null,
                                    CEnumerator.MessageType.Error);
                                return oReturnCode;
                            }
                        }
                        // Single quotes are doubled so that the value can sit inside a SQL string
                        // literal. Example: "O'Neil" becomes "O''Neil". This happens after the IN
                        // count, which it does not affect.
                        sPropertyValue = sPropertyValue.Replace("'", "''");
                        // CustomRuleMaking receives the object type, the chosen field, the escaped
                        // value, the operator and the property type. A non-empty result is used as
                        // this row's fragment. An empty result falls back to the generic builder
                        // below.
                        sFormatFouse = CustomRuleMaking((CEnumerator.Objects)iObjectType, sKeyFiledName, sPropertyValue, (CEnumerator.PersonalFolder.Operator)Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["OPERATOR"]), (CEnumerator.PersonalFolder.PropertyType)Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["PROPERTY_TYPE"]));
                        if (string.IsNullOrEmpty(sFormatFouse))
                        {
                            // The generic fragment joins, each separated by a space: CONDITION1
                            // (or a space), CONDITION2, the field as formatted by FieldFormatter,
                            // EnumConverter's text for the operator and value, and CONDITION3. For
                            // IsNull and NULL the field, operator text and CONDITION3 are wrapped
                            // in an extra pair of parentheses. Example: "AND", "(" and "" give "
                            // AND ( <field> <operator text>   ".
                            sRuleInternal = sRuleInternal + " " + (oObjectViewMode.Tables[0].Rows[index]["CONDITION1"].ToString().Length > 0 ? oObjectViewMode.Tables[0].Rows[index]["CONDITION1"] : " ") + " " + (oObjectViewMode.Tables[0].Rows[index]["CONDITION2"].ToString().Length > 0 ? oObjectViewMode.Tables[0].Rows[index]["CONDITION2"].ToString() : " ") + " " + (Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["OPERATOR"]) != (int)CEnumerator.PersonalFolder.Operator.IsNull
                                && Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["OPERATOR"]) != (int)CEnumerator.PersonalFolder.Operator.NULL
                                ? (bCurrentDateValue ? FieldFormatter((CEnumerator.DBManager.DataTypes)iCriteriaID, sKeyFiledName, 126) : FieldFormatter((CEnumerator.DBManager.DataTypes)iCriteriaID, sKeyFiledName, -1)) + " " + EnumConverter(CEnumerator.Objects.BIZ_PERSONAL_FOLDER_RULE, "OPERATOR", (oObjectViewMode.Tables[0].Rows[index]["OPERATOR"].ToString().Length > 0 ? Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["OPERATOR"]) : -1), sPropertyValue, iCriteriaID, sKeyFiledName) + " " + (oObjectViewMode.Tables[0].Rows[index]["CONDITION3"].ToString().Length > 0 ? oObjectViewMode.Tables[0].Rows[index]["CONDITION3"].ToString() : " ") + " "
                                : "(" + (bCurrentDateValue ? FieldFormatter((CEnumerator.DBManager.DataTypes)iCriteriaID, sKeyFiledName, 126) : FieldFormatter((CEnumerator.DBManager.DataTypes)iCriteriaID, sKeyFiledName, -1)) + " " + EnumConverter(CEnumerator.Objects.BIZ_PERSONAL_FOLDER_RULE, "OPERATOR", (oObjectViewMode.Tables[0].Rows[index]["OPERATOR"].ToString().Length > 0 ? Convert.ToInt32(oObjectViewMode.Tables[0].Rows[index]["OPERATOR"]) : -1), sPropertyValue, iCriteriaID, sKeyFiledName) + " " + (oObjectViewMode.Tables[0].Rows[index]["CONDITION3"].ToString().Length > 0 ? oObjectViewMode.Tables[0].Rows[index]["CONDITION3"].ToString() : " ") + " " + ")");

                        }
                        else
                        {
                            // The fragment from CustomRuleMaking is placed directly between the
                            // conditions, without the separating spaces the generic builder adds.
                            // Only the leading space and any empty-condition placeholders separate
                            // the parts.
                            sRuleInternal = sRuleInternal + " " + (oObjectViewMode.Tables[0].Rows[index]["CONDITION1"].ToString().Length > 0 ? oObjectViewMode.Tables[0].Rows[index]["CONDITION1"] : " ") + (oObjectViewMode.Tables[0].Rows[index]["CONDITION2"].ToString().Length > 0 ? oObjectViewMode.Tables[0].Rows[index]["CONDITION2"] : " ") + sFormatFouse + (oObjectViewMode.Tables[0].Rows[index]["CONDITION3"].ToString().Length > 0 ? oObjectViewMode.Tables[0].Rows[index]["CONDITION3"] : " ");
                        }

                    }
                    // For WBS objects the whole non-empty rule is wrapped and further restricted.
                    // Example: "X" becomes "(X) AND WD.IS_SUMMARY=0".
                    if (iObjectType == ((int)CEnumerator.Objects.BIZ_WBS) && sRuleInternal.Length > 0)
                    {
                        sRuleInternal = "(" + sRuleInternal + ")" + " AND WD.IS_SUMMARY=0";
                    }
                    if (oObjectViewMode.Tables[0].Rows.Count > 0)
                    {

                        // After the sort, the first row holds the lowest SL_NO. Its CONDITION1
                        // must be empty or NOT, compared without regard to case; anything else
                        // adds message 49 and fails.
                        int.TryParse((oObjectViewMode.Tables[0].Rows[0]["SL_NO"].ToString()), out iSlNO);
                        if (oObjectViewMode.Tables[0].Rows[0]["CONDITION1"].ToString().Length > 0 && oObjectViewMode.Tables[0].Rows[0]["CONDITION1"].ToString().ToUpper() != "NOT")
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_PERSONAL_FOLDER, 49), sMessage, 27, Convert.ToInt32(oManagePersonalFolderRule.personalFolderHeader.FOLDER_ID), "", 1, null, CEnumerator.MessageType.Error);
                            return oReturnCode;
                        }
                        // NOT is allowed only on the first row. Since SL_NO is unique, "SL_NO <>
                        // iSlNO" selects exactly the other rows, and any of them with NOT adds
                        // message 56 and fails.
                        dotherrows = oObjectViewMode.Tables[0].Select("SL_NO <> " + iSlNO + " AND  CONDITION1 ='NOT' ");
                        if (dotherrows != null && dotherrows.Length > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_PERSONAL_FOLDER, 56), sMessage, 27, Convert.ToInt32(oManagePersonalFolderRule.personalFolderHeader.FOLDER_ID), "", 1, null, CEnumerator.MessageType.Error);
                            return oReturnCode;
                        }
                        dotherrows = null;


                        // Every row after the first must begin with a connector. Example: rows
                        // with SL_NO 1, 2 and 3 carrying "", "AND" and "" are rejected because of
                        // row 3, with message 50.
                        dotherrows = oObjectViewMode.Tables[0].Select("SL_NO <> " + iSlNO + " AND ( CONDITION1 IS NULL OR CONDITION1 ='')");
                        if (dotherrows != null && dotherrows.Length > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_PERSONAL_FOLDER, 50), sMessage, 27, Convert.ToInt32(oManagePersonalFolderRule.personalFolderHeader.FOLDER_ID), "", 1, null, CEnumerator.MessageType.Error);
                            return oReturnCode;
                        }

                    }
                    // The existence check re-queries each kind with its ID list and expects one
                    // row per distinct requested ID. Example: IDs "5,9" with one row returned add
                    // message 17 for standard properties, or 18 for custom ones. Both checks clear
                    // vbVaild without returning.
                    oSqlStmts = new List<string>();
                    if (sV2pPropertys.Length > 0)
                    {
                        oMessageParms = new List<string>();
                        oMessageParms.Add(sV2pPropertys);
                        oSqlStmts.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_PERSONAL_FOLDER, (int)CEnumerator.PersonalFolder.SqlStatement.V2P_VALIDATE_ADDED_PROPERTY_HASVALID_DETAILS, oMessageParms));
                    }

                    if (sV3pCpropertys.Length > 0)
                    {
                        oMessageParms = new List<string>();
                        oMessageParms.Add(sV3pCpropertys);
                        oSqlStmts.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_PERSONAL_FOLDER, (int)CEnumerator.PersonalFolder.SqlStatement.V3P_VALIDATE_ADDED_PROPERTY_HASVALID_DETAILS, oMessageParms));

                    }
                    oProperties = new DataSet();
                    oProperties = oGetDB.GetData(oSqlStmts);
                    if (oProperties != null && oProperties.Tables.Count > 0)
                    {

                        if (sV2pPropertys.Length > 0)
                        {
                            oProperties.Tables[0].TableName = "SYSTEM_PRO_INFO";
                        }
                        if (sV3pCpropertys.Length > 0)
                        {
                            oProperties.Tables[0].TableName = "CUSTOM_PRO_INFO";
                        }
                        // iIndex follows the same order as the queries: the standard result at 0
                        // when present, and the custom result after it.
                        iIndex = 0;
                        if (sV2pPropertys.Length > 0)
                        {
                            if (oProperties.Tables[iIndex].Rows.Count != oPropertyID.Where(c => c.PROPERTY_TYPE == 1).Select(x => x.PROPERTY_ID).Distinct().Count())
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_PERSONAL_FOLDER, 17), sMessage, 27, Convert.ToInt32(oManagePersonalFolderRule.personalFolderHeader.FOLDER_ID), "", 1, null, CEnumerator.MessageType.Error);

                                vbVaild = false;
                            }
                            iIndex++;
                        }
                        if (sV3pCpropertys.Length > 0)
                        {
                            if (oProperties.Tables[iIndex].Rows.Count != oPropertyID.Where(c => c.PROPERTY_TYPE == 2).Select(x => x.PROPERTY_ID).Distinct().Count())
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_PERSONAL_FOLDER, 18), sMessage, 27, Convert.ToInt32(oManagePersonalFolderRule.personalFolderHeader.FOLDER_ID), "", 1, null, CEnumerator.MessageType.Error);

                                vbVaild = false;
                            }
                        }
                    }

                    // The flags gathered in the main loop are reported here, each clearing vbVaild
                    // without returning, so all three messages can appear together.
                    if (bChckForPropertyType)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_PERSONAL_FOLDER, 19), sMessage, 27, Convert.ToInt32(oManagePersonalFolderRule.personalFolderHeader.FOLDER_ID), "", 1, null, CEnumerator.MessageType.Error);
                        vbVaild = false;
                    }
                    if (bChckForOperatorDateTime)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_PERSONAL_FOLDER, 20), sMessage, 27, Convert.ToInt32(oManagePersonalFolderRule.personalFolderHeader.FOLDER_ID), "", 1, null, CEnumerator.MessageType.Error);
                        vbVaild = false;
                    }
                    if (vbChckForConditionString)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_PERSONAL_FOLDER, 21), sMessage, 27, Convert.ToInt32(oManagePersonalFolderRule.personalFolderHeader.FOLDER_ID), "", 1, null, CEnumerator.MessageType.Error);
                        vbVaild = false;
                    }
                    // Bracket balance is checked over all rows at once. Field<string> yields null
                    // for DBNull, which string.Join renders as empty. Example: CONDITION2 values
                    // "((" and "" with CONDITION3 values ")" and ")" compare lengths 2 and 2 and
                    // pass, while "((" against a single ")" adds message 51. Only totals are
                    // compared, not nesting order.
                    string sConditionTwo = string.Join(" ", oObjectViewMode.Tables[0].AsEnumerable().Select(row => row.Field<string>("CONDITION2")));
                    string sConditionThree = string.Join(" ", oObjectViewMode.Tables[0].AsEnumerable().Select(row => row.Field<string>("CONDITION3")));
                    sConditionTwo = sConditionTwo.Replace(" ", string.Empty);
                    sConditionThree = sConditionThree.Replace(" ", string.Empty);
                    if (sConditionTwo.Length != sConditionThree.Length)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_PERSONAL_FOLDER, 51), sMessage, 27, Convert.ToInt32(oManagePersonalFolderRule.personalFolderHeader.FOLDER_ID), "", 1, null, CEnumerator.MessageType.Error);
                        return oReturnCode;
                    }
                    // Criteria validation runs only when text was built and no earlier check
                    // failed. The FOLDER_ID and SYS_CRITERIA_ID of the header are passed, or -1
                    // when absent.
                    if (sRuleInternal.Length > 0)
                    {
                        if (!vbVaild)
                        {
                            return oReturnCode;
                        }
                        try
                        {
                            if (
                                 ValidatePersonalFolderRuleCriteria(sRuleInternal, iObjectType,
                                        (int)CEnumerator.PersonalFolder.CriteriaType.Internal, iObjectSubType, "",
                                        oManagePersonalFolderRule.personalFolderHeader.FOLDER_ID == null ? -1 : Convert.ToInt32(oManagePersonalFolderRule.personalFolderHeader.FOLDER_ID),
                                        "",
                                        oManagePersonalFolderRule.personalFolderHeader.SYS_CRITERIA_ID == null ? -1 : Convert.ToInt32(oManagePersonalFolderRule.personalFolderHeader.SYS_CRITERIA_ID))
                                    == CEnumerator.ReturnCode.SUCCESS)
                            {
                                // On success the built text is written into the caller's header
                                // object, which is how the caller receives the rule. On a failed
                                // result only vbVaild is cleared here.
                                oManagePersonalFolderRule.personalFolderHeader.RULE_INTERNAL = sRuleInternal;
                            }
                            else
                            {
                                vbVaild = false;
                            }
                        }
                        catch (Exception)
                        {
                            // An exception from the criteria validation is turned into message 22
                            // and a FAIL result, rather than reaching the outer catch with its
                            // generic message.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_PERSONAL_FOLDER, 22), sMessage, 27, Convert.ToInt32(oManagePersonalFolderRule.personalFolderHeader.FOLDER_ID), "", 1, null, CEnumerator.MessageType.Error);
                            vbVaild = false;
                        }
                    }
                    else if (bRuleDeleted)
                    {
                        // With no criteria text left and at least one DELETE rule processed, the
                        // header's rule is cleared. With no text and no deletions, RULE_INTERNAL
                        // is left as it was.
                        oManagePersonalFolderRule.personalFolderHeader.RULE_INTERNAL = string.Empty;
                    }
                }
                if (vbVaild == true)
                {
                    oReturnCode = CEnumerator.ReturnCode.SUCCESS;
                }
            }
            catch (Exception ex)
            {
                // Any other exception, such as Convert.ToInt32 throwing InvalidCastException on a
                // DBNull OPERATOR, is reported as message 1 with the exception text. The method
                // then returns FAIL.
                oMessageParms = new List<string>();
                oMessageParms.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_PERSONAL_FOLDER, 1, oMessageParms), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
            }

            finally
            {
                // Writes the exit record on every path, including the early returns inside the
                // try, and then drops the local references.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT_FUNCTION);
                oDiagnostics = null;
                oGetDB = null;

                oMessageParms = null;
                oSqlStmts = null;
                oMessageParms = null;

                oProperties = null;
                oTableName = null;
                oTableStructures = null;
                oObjectType = null;
                oObjectViewMode = null;
                oPersonalFolderRuleSequenceNumber = null;
                oPersonalFolderOprerator = null;
                oPersonalFolderRuleSequenceNumberWithFieldsChange = null;
                oPropertySeq = null;
                oPropertieRow = null;
                oTools = null;
            }
            return oReturnCode;
        }
    }
}
