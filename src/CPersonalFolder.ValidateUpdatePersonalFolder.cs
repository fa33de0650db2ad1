/*
 * Checks a requested update to a personal folder before it is saved, and returns Success only when
 * no check fails. The folder's stored state is read once, through three queries sent together. The
 * stored parent, sub type, system criteria id and rule text then steer the later checks. Most
 * checks add an error to moBaton.Messages and clear a local flag, so that several problems are
 * reported in one pass. A null request, or a folder id with no stored row, returns at once.
 * Supplied rule text goes to ValidatePersonalFolderRuleCriteria, whose failure also fails this
 * method.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Web;
using System.Xml.Serialization;
using Wrench_DataContract;
using Wrench_DataContract.PersonalFolder;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using PersonalFolder = Wrench_DataContract.PersonalFolder.PersonalFolder;
using ModuleErr_Codes = Wrench_Shared.CEnumerator.PersonalFolder.PersonalFolderMessages;

namespace PelvaNix
{
    public partial class CPersonalFolder
    {
        /// <summary>
        /// Returns DataValidationFailure unless every check passes, and callers read the reasons
        /// from moBaton.Messages, since one call can add several errors. The request must carry a
        /// personalFolderHeader. The stored folder is matched by its FOLDER_ID and the current user
        /// id from moBaton.
        /// </summary>
        public ReturnCode ValidateUpdatePersonalFolder(PersonalFolder oUpdatePersonalFolder)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // Starts as the failure code and is switched to Success only at the very end, so any
            // early return or exception leaves the failure in place.
            ReturnCode iRetVal = ReturnCode.DataValidationFailure;
            CDBManager oDBManager = null;
            List<string> asParms = null;
            // Cleared by each failing check instead of returning, so later checks still run and
            // add their own messages.
            bool isValid = true;
            DataSet oDataSet = null;
            // Filled by the duplicate-name lookup further down, and compared with the request's
            // FOLDER_ID only when it is above 0.
            int iTempPfId = -1;
            List<string> lsSQL = null;
            List<string> lsSQLParam = null;
            DataSet results = null;
            // These -1 values are overwritten by the TryParse calls below. int.TryParse writes 0,
            // not -1, when the stored text does not parse, such as an empty string from a database
            // null.
            int iParentFolderId = -1;
            int iObjectType = -1;
            string sRuleInternal = string.Empty;
            string sFolderName = string.Empty;
            int iSysCriteriaId = -1;
            // Stays -1 unless the request sends a system criteria id, so the count check near the
            // end can tell whether any criteria id is in play.
            int iSysCriteriaIdForValidation = -1;
            // Starts false and is only ever set to true, and when true it adds the
            // UPDATE_FAILED_RULES_NOT_CHANGED error. The !isValidSysCriteriaId guards around each
            // assignment therefore change nothing once it is set.
            bool isValidSysCriteriaId = false;

            CUtility oUtilityBiz = new CUtility(ref moBaton);
            CTools oTools = new CTools(ref moBaton);

            try
            {
                // Paired with the Final call in the finally block, which runs on every exit,
                // including the early returns.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Start);

                oDBManager = new CDBManager(ref moBaton);

                // A null request cannot be checked further, so it ends the method at once with the
                // failure code.
                if (oUpdatePersonalFolder == null)
                {
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(Modules.PERSONAL_FOLDER,
                        (int)ModuleErr_Codes.NULL_UPDATE_PERSONAL_FOLDER,
                        null),
                        "", -1, -1, "", 1, null, MessageType.ERROR,null,ReturnCode.DataValidationFailure);

                    return iRetVal;
                }

                // The name checks run only when a name is sent. A null or empty name skips them
                // and also skips the duplicate-name lookup further down.
                if (!string.IsNullOrEmpty(oUpdatePersonalFolder.personalFolderHeader.FOLDER_NAME))
                {
                    //make sure new name is not empty and not too long
                    if (oUpdatePersonalFolder.personalFolderHeader.FOLDER_NAME.Length == 0)
                    {
                        moBaton.Messages.Add(
                            CMsgManager.GetMessage(Modules.PERSONAL_FOLDER,
                            (int)ModuleErr_Codes.FOLDERNAME_EMPTY,
                            null),
                            "", -1, -1, "", 1, null, MessageType.ERROR, null, ReturnCode.DataValidationFailure);
                        isValid = false;
                    }

                    // Names over 300 characters fail, and a name of exactly 300 passes.
                    if (oUpdatePersonalFolder.personalFolderHeader.FOLDER_NAME.Length > 300)
                    {
                        moBaton.Messages.Add(
                            CMsgManager.GetMessage(Modules.PERSONAL_FOLDER,
                            (int)ModuleErr_Codes.FOLDERNAME_TOO_LONG,
                             null),
                            "", -1, -1, "", 1, null, MessageType.ERROR, null, ReturnCode.DataValidationFailure);
                        isValid = false;
                    }
                }

                // Three queries are queued in order and run by one GetData call, and the result
                // tables follow that order: Tables[0], Tables[1] and Tables[2] belong to queries
                // 5, 1 and 12. Adding or reordering a query shifts these indexes.
                lsSQLParam = new List<string>();
                lsSQL = new List<string>();

                lsSQLParam.Add(oUpdatePersonalFolder.personalFolderHeader.FOLDER_ID.ToString());
                lsSQLParam.Add(moBaton.iUserId.ToString());

                results = new DataSet();
                lsSQL.Add(CSQLManager.GetSQL(Modules.PERSONAL_FOLDER, 5, lsSQLParam));

                // A fresh list for each query, so each GetSQL call sees only its own parameters.
                // Query 1 also receives the language-specific SYS_CRITERIA_NAME field from oTools.
                lsSQLParam = new List<string>();
                lsSQLParam.Add(oUpdatePersonalFolder.personalFolderHeader.FOLDER_ID.ToString());
                lsSQLParam.Add(oTools.GetLanguageSpecificField("SYS_CRITERIA_NAME"));
                lsSQL.Add(CSQLManager.GetSQL(Modules.PERSONAL_FOLDER, 1, lsSQLParam));
                lsSQLParam = new List<string>();

                lsSQLParam.Add(oUpdatePersonalFolder.personalFolderHeader.FOLDER_ID.ToString());
                lsSQL.Add(CSQLManager.GetSQL(Modules.PERSONAL_FOLDER, 12, lsSQLParam));

                // No row in the first table for this folder id and user means there is nothing to
                // update, so the method returns at once. Messages already added by the name checks
                // stay in moBaton.Messages.
                results = oDBManager.GetData(lsSQL, false);
                if (results != null && results.Tables.Count > 0 && results.Tables[0].Rows.Count <= 0)
                {
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(Modules.PERSONAL_FOLDER,
                        (int)ModuleErr_Codes.UPDATE_FAILED_FOLDER_ID_NOT_EXIST,
                        null),
                        "", -1, -1, "", 1, null, MessageType.ERROR, null, ReturnCode.DataValidationFailure);
                    return iRetVal;
                }

                // Only the first row of the second table is read. If that table is empty the
                // indexing throws, and the outer catch turns it into a USER_DEFINED_EXCEPTION
                // message. These stored values steer the criteria, count, duplicate-name and rule
                // checks below.
                int.TryParse(results.Tables[1].Rows[0]["PARENT_FOLDER_ID"].ToString(), out iParentFolderId);
                int.TryParse(results.Tables[1].Rows[0]["OBJECT_SUB_TYPE"].ToString(), out iObjectType);
                int.TryParse(results.Tables[1].Rows[0]["SYS_CRITERIA_ID"].ToString(), out iSysCriteriaId);
                sRuleInternal = results.Tables[1].Rows[0]["RULE_INTERNAL"].ToString();

                // A null or int.MinValue view mode means none was sent and is accepted. Any other
                // value must be Table, Kanban, ChartReport or Calendar.
                if (oUpdatePersonalFolder.personalFolderHeader.VIEW_MODE != null &&
                    oUpdatePersonalFolder.personalFolderHeader.VIEW_MODE != int.MinValue
                    &&
                     (oUpdatePersonalFolder.personalFolderHeader.VIEW_MODE != (int)PersonalFolderViewMode.Table &&
                     oUpdatePersonalFolder.personalFolderHeader.VIEW_MODE != (int)PersonalFolderViewMode.Kanban &&
                     oUpdatePersonalFolder.personalFolderHeader.VIEW_MODE != (int)PersonalFolderViewMode.ChartReport &&
                     oUpdatePersonalFolder.personalFolderHeader.VIEW_MODE != (int)PersonalFolderViewMode.Calendar
                     )
                     )
                {
                    moBaton.Messages.Add(
                            CMsgManager.GetMessage(Modules.PERSONAL_FOLDER,
                            (int)ModuleErr_Codes.UPDATE_FAILED_VIEW_MODE_IN_INVALID,
                            null),
                            "", -1, -1, "", 1, null, MessageType.ERROR, null, ReturnCode.DataValidationFailure);
                    isValid = false;
                }

                // null and int.MinValue both mean no system criteria id was sent. Only a sent id
                // is checked against PERSONAL_FOLDER_SYS_CRITERIA and compared with the stored
                // rules.
                if (oUpdatePersonalFolder.personalFolderHeader.SYS_CRITERIA_ID != null &&
                    oUpdatePersonalFolder.personalFolderHeader.SYS_CRITERIA_ID != int.MinValue)
                {
                    int.TryParse(oUpdatePersonalFolder.personalFolderHeader.SYS_CRITERIA_ID.ToString(), out iSysCriteriaIdForValidation);

                    oDataSet = new DataSet();
                    // The id must exist for the request's OBJECT_TYPE. An id that exists only
                    // under another object type gives a row count of 0 and fails.
                    CSQLManager.MakeParm(ref oDataSet, "SYS_CRITERIA_ID", DBManager.DataTypes.INTEGER, oUpdatePersonalFolder.personalFolderHeader.SYS_CRITERIA_ID.ToString(), DBManager.DBOperators.OPERATOR_EQUALS);
                    CSQLManager.MakeParm(ref oDataSet, "OBJECT_TYPE", DBManager.DataTypes.INTEGER, oUpdatePersonalFolder.personalFolderHeader.OBJECT_TYPE.ToString(), DBManager.DBOperators.OPERATOR_EQUALS);

                    if (oDBManager.GetRowCount("PERSONAL_FOLDER_SYS_CRITERIA", "SYS_CRITERIA_ID", oDataSet) < 1)
                    {
                        moBaton.Messages.Add(
                            CMsgManager.GetMessage(Modules.PERSONAL_FOLDER,
                            (int)ModuleErr_Codes.SYS_CRITERIA_ID_DOES_NOT_EXIST,
                            null),
                            "", -1, -1, "", 1, null, MessageType.ERROR, null, ReturnCode.DataValidationFailure);

                        isValid = false;
                    }
                    //prevent a user from saving a rule based personal folder with no rules
                    if (oUpdatePersonalFolder.personalFolderHeader.SYS_CRITERIA_ID == 3)
                    { 
                        if (oUpdatePersonalFolder.personalFolderRules == null ||
                            oUpdatePersonalFolder.personalFolderRules.Count <= 0)
                        {
                            if (sRuleInternal.Length > 0 && !isValidSysCriteriaId)
                            {
                                isValidSysCriteriaId = true;
                            }
                        }
                        else if (results.Tables[2].Rows.Count > 0)
                        {
                            //Check if there are any changes in the rule list and isValidSysCriteriaId is not true
                            List<int> selective_pf_criteria_id = oUpdatePersonalFolder.personalFolderRules
                                                 .Where(x => x.OPERATION_ID == (int)PersonalFolderRuleOperators.SELECTIVE)
                                                 .Select(x => Convert.ToInt32(x.PF_CRITERIA_ID)).Distinct().ToList();
                            // The request's SELECTIVE rules give a distinct list of PF_CRITERIA_ID
                            // values, which is compared with the stored ids from the third table.
                            // For example, sent ids 7, 4, 7 become 4, 7 and match stored rows 4
                            // and 7. Stored rows 4, 4, 7 are not deduplicated, so they would not
                            // match.
                            if (selective_pf_criteria_id.Count > 0)
                            {
                                List<int> selected_pf_criteria_id = results.Tables[2].AsEnumerable()
                                                              .Select(row => row.Field<int>("PF_CRITERIA_ID")).ToList()
                                                              .OrderBy(x => x).ToList();
                                // Both lists must be in ascending order because SequenceEqual
                                // compares them position by position.
                                selective_pf_criteria_id = selective_pf_criteria_id.OrderBy(x => x).ToList();
                                // Any difference in count or value sets the flag.
                                if (!selected_pf_criteria_id.SequenceEqual(selective_pf_criteria_id) && !isValidSysCriteriaId)
                                {
                                    isValidSysCriteriaId = true;
                                }
                            }
                            else
                            {
                                // Rules were sent but none of them are SELECTIVE, so there is
                                // nothing to compare and the flag is set.
                                if (!isValidSysCriteriaId)
                                {
                                    isValidSysCriteriaId = true;
                                }
                            } 
                        }
                    }
                    else if (iSysCriteriaId <= 0 && sRuleInternal.Length > 0)
                    {
                        // Reached when the sent id is not 3, the folder has no stored criteria id
                        // (0 or below, which includes a failed parse) and it does have stored rule
                        // text. The checks mirror the id-3 branch: sending no rules sets the flag,
                        // and sent rules go through the same sorted SELECTIVE comparison.
                        if (oUpdatePersonalFolder.personalFolderRules == null ||
                            oUpdatePersonalFolder.personalFolderRules.Count == 0)
                        {
                            if (!isValidSysCriteriaId)
                            {
                                isValidSysCriteriaId = true;
                            }
                        }
                        else if (results.Tables[2].Rows.Count > 0)
                        {
                            //Check if there are any changes in the rule list and isValidSysCriteriaId is not true
                            List<int> selective_pf_criteria_id = oUpdatePersonalFolder.personalFolderRules
                                                 .Where(x => x.OPERATION_ID == (int)PersonalFolderRuleOperators.SELECTIVE)
                                                 .Select(x => Convert.ToInt32(x.PF_CRITERIA_ID)).Distinct().ToList();
                            if (selective_pf_criteria_id.Count > 0)
                            {
                                List<int> selected_pf_criteria_id = results.Tables[2].AsEnumerable()
                                                              .Select(row => row.Field<int>("PF_CRITERIA_ID")).ToList()
                                                              .OrderBy(x => x).ToList();
                                selective_pf_criteria_id = selective_pf_criteria_id.OrderBy(x => x).ToList();
                                if (!selected_pf_criteria_id.SequenceEqual(selective_pf_criteria_id) && !isValidSysCriteriaId)
                                {
                                    isValidSysCriteriaId = true;
                                }
                            }
                            else
                            {
                                if (!isValidSysCriteriaId)
                                {
                                    isValidSysCriteriaId = true;
                                }
                            }
                        }
                    }
                    else if (iSysCriteriaId != oUpdatePersonalFolder.personalFolderHeader.SYS_CRITERIA_ID && results.Tables[2].Rows.Count > 0)
                    {
                        // Reached when the sent id differs from the stored one and stored criteria
                        // rows exist. Here even an empty rule list sets the flag, without looking
                        // at the stored RULE_INTERNAL.
                        if (oUpdatePersonalFolder.personalFolderRules == null ||
                          oUpdatePersonalFolder.personalFolderRules.Count == 0)
                        {
                            if (!isValidSysCriteriaId)
                            {
                                isValidSysCriteriaId = true;
                            }
                        }
                        else
                        {
                            List<int> selective_pf_criteria_id = oUpdatePersonalFolder.personalFolderRules
                                                .Where(x => x.OPERATION_ID == (int)PersonalFolderRuleOperators.SELECTIVE)
                                                .Select(x => Convert.ToInt32(x.PF_CRITERIA_ID)).Distinct().ToList();
                            if (selective_pf_criteria_id.Count > 0)
                            {
                                List<int> selected_pf_criteria_id = results.Tables[2].AsEnumerable()
                                                              .Select(row => row.Field<int>("PF_CRITERIA_ID")).ToList()
                                                              .OrderBy(x => x).ToList();
                                selective_pf_criteria_id = selective_pf_criteria_id.OrderBy(x => x).ToList();
                                if (!selected_pf_criteria_id.SequenceEqual(selective_pf_criteria_id) && !isValidSysCriteriaId)
                                {
                                    isValidSysCriteriaId = true;
                                }
                            }
                            else
                            {
                                if (!isValidSysCriteriaId)
                                {
                                    isValidSysCriteriaId = true;
                                }
                            }
                        }
                    }
                    // Applied whatever the branch above decided: a stored sub type other than -1
                    // fails the update. A stored null sub type parses to 0, so it also reaches
                    // this message.
                    if (iObjectType != -1)
                    {
                        moBaton.Messages.Add(
                            CMsgManager.GetMessage(Modules.PERSONAL_FOLDER,
                            (int)ModuleErr_Codes.UPDATE_FAILED_SPI_CANNOT_USE_SPI,
                            null),
                            "", -1, -1, "", 1, null, MessageType.ERROR, null, ReturnCode.DataValidationFailure);
                        isValid = false;
                    }
                }
                else //prevent a user from saving a rule based personal folder with no rules
                {
                    // A null id skips this block and falls to the else-if below. Only int.MinValue
                    // reaches the comparison with the stored criteria rows, and then only when the
                    // folder has a stored id above 0.
                    if (oUpdatePersonalFolder.personalFolderHeader.SYS_CRITERIA_ID == int.MinValue)
                    {
                        if(results.Tables[2].Rows.Count > 0 && iSysCriteriaId > 0)
                        {
                            // A null personalFolderRules list is treated the same as an empty one.
                            List<int> selective_pf_criteria_id = oUpdatePersonalFolder.personalFolderRules == null ? new List<int>() : oUpdatePersonalFolder.personalFolderRules
                                                .Where(x => x.OPERATION_ID == (int)PersonalFolderRuleOperators.SELECTIVE)
                                                .Select(x => Convert.ToInt32(x.PF_CRITERIA_ID)).Distinct().ToList();
                            // If there are no SELECTIVE rules, including when the rule list is
                            // null, the flag is set. Otherwise the same sorted comparison as above
                            // decides.
                            if (selective_pf_criteria_id.Count > 0)
                            {

                                List<int> selected_pf_criteria_id = results.Tables[2].AsEnumerable()
                                                             .Select(row => row.Field<int>("PF_CRITERIA_ID")).ToList()
                                                             .OrderBy(x => x).ToList();
                                selective_pf_criteria_id = selective_pf_criteria_id.OrderBy(x => x).ToList();

                                if (!selected_pf_criteria_id.SequenceEqual(selective_pf_criteria_id))
                                {
                                    if (!isValidSysCriteriaId)
                                    {
                                        isValidSysCriteriaId = true;
                                    }
                                }
                            }
                            else
                            {
                                if (!isValidSysCriteriaId)
                                {
                                    isValidSysCriteriaId = true;
                                }
                            }
                        }
                    }
                    else if (iSysCriteriaId > 0 && oUpdatePersonalFolder.personalFolderRules != null
                        && oUpdatePersonalFolder.personalFolderRules.Count > 0
                        && iSysCriteriaId == 3)
                    {
                        // Reached for a null sent id when the stored id is 3 and rules are sent.
                        // The iSysCriteriaId > 0 test is already implied by the == 3 test.
                        if (!isValidSysCriteriaId)
                        {
                            isValidSysCriteriaId = true;
                        }
                    }
                }

                // Applies only when neither the stored id nor a sent id is above 0.
                // iSysCriteriaIdForValidation is still -1 when no id was sent. A COUNT_REQURIED of
                // 1 is then rejected, while null or any other value passes.
                if (iSysCriteriaId <= 0 && iSysCriteriaIdForValidation <= 0)
                {
                    if (oUpdatePersonalFolder.personalFolderHeader.COUNT_REQURIED != null
                        && oUpdatePersonalFolder.personalFolderHeader.COUNT_REQURIED == 1)
                    {
                        moBaton.Messages.Add(
                            CMsgManager.GetMessage(Modules.PERSONAL_FOLDER,
                            (int)ModuleErr_Codes.COUNT_NOT_SUPPORTED,
                            null),
                            "", -1, -1, "", 1, null, MessageType.ERROR, null, ReturnCode.DataValidationFailure);
                        isValid = false;
                    }
                }
                // Reports the result of the rule comparisons above once, however many branches set
                // the flag.
                if (isValidSysCriteriaId)
                {
                    moBaton.Messages.Add(
                            CMsgManager.GetMessage(Modules.PERSONAL_FOLDER,
                            (int)ModuleErr_Codes.UPDATE_FAILED_RULES_NOT_CHANGED,
                            null),
                            "", -1, -1, "", 1, null, MessageType.ERROR, null, ReturnCode.DataValidationFailure);
                    isValid = false;
                }
                // Has the same shape as the system criteria check: the custom id must exist for
                // the request's OBJECT_TYPE, and a stored sub type other than -1 fails. When both
                // ids are sent, the sub type message can be added twice.
                if (oUpdatePersonalFolder.personalFolderHeader.CUST_CRITERIA_ID != null &&
                    oUpdatePersonalFolder.personalFolderHeader.CUST_CRITERIA_ID != int.MinValue)
                {
                    oDataSet = new DataSet();
                    CSQLManager.MakeParm(ref oDataSet, "CUST_CRITERIA_ID", DBManager.DataTypes.INTEGER, oUpdatePersonalFolder.personalFolderHeader.CUST_CRITERIA_ID.ToString(), DBManager.DBOperators.OPERATOR_EQUALS);
                    CSQLManager.MakeParm(ref oDataSet, "OBJECT_TYPE", DBManager.DataTypes.INTEGER, oUpdatePersonalFolder.personalFolderHeader.OBJECT_TYPE.ToString(), DBManager.DBOperators.OPERATOR_EQUALS);

                    if (oDBManager.GetRowCount("PERSONAL_FOLDER_CUSTOM_CRITERIA ", "CUST_CRITERIA_ID", oDataSet) < 1)
                    {
                        moBaton.Messages.Add(
                            CMsgManager.GetMessage(Modules.PERSONAL_FOLDER,
                            (int)ModuleErr_Codes.CUST_CRITERIA_ID_DOES_NOT_EXIST,
                            null),
                            "", -1, -1, "", 1, null, MessageType.ERROR, null, ReturnCode.DataValidationFailure);

                        isValid = false;
                    }

                    if (iObjectType != -1)
                    {
                        moBaton.Messages.Add(
                            CMsgManager.GetMessage(Modules.PERSONAL_FOLDER,
                            (int)ModuleErr_Codes.UPDATE_FAILED_SPI_CANNOT_USE_SPI,
                            null),
                            "", -1, -1, "", 1, null, MessageType.ERROR, null, ReturnCode.DataValidationFailure);
                        isValid = false;
                    }
                }

                // The duplicate search uses the stored parent from the second table, not any
                // parent in the request. It also looks only at folders created by the current
                // user.
                if (!string.IsNullOrEmpty(oUpdatePersonalFolder.personalFolderHeader.FOLDER_NAME))
                {
                    oDataSet = new DataSet();
                    CSQLManager.MakeParm(ref oDataSet, "FOLDER_NAME", DBManager.DataTypes.STRING, oUpdatePersonalFolder.personalFolderHeader.FOLDER_NAME.ToString(), DBManager.DBOperators.OPERATOR_EQUALS);
                    CSQLManager.MakeParm(ref oDataSet, "PARENT_FOLDER_ID", DBManager.DataTypes.INTEGER, iParentFolderId.ToString(), DBManager.DBOperators.OPERATOR_EQUALS);
                    CSQLManager.MakeParm(ref oDataSet, "CREATED_USER_ID", DBManager.DataTypes.STRING, moBaton.iUserId.ToString(), DBManager.DBOperators.OPERATOR_EQUALS);

                    // GetFieldValue fills iTempPfId by reference from the FOLDER_ID of a row that
                    // matches the name, parent and creator parameters.
                    oDBManager.GetFieldValue("PERSONAL_FOLDER", "FOLDER_ID", ref iTempPfId, oDataSet);
                    // A match with a different FOLDER_ID fails only when the requested name also
                    // differs from this folder's current name. For example, folder 10 named A is
                    // renamed to B while sibling folder 12 is named B: 12 is found, 10's name A
                    // differs from B, and PF_ALREADY_EXISTS is added.
                    if (iTempPfId > 0 && iTempPfId != Convert.ToInt32(oUpdatePersonalFolder.personalFolderHeader.FOLDER_ID))
                    {
                        oDataSet = new DataSet();
                        CSQLManager.MakeParm(ref oDataSet, "FOLDER_ID", DBManager.DataTypes.STRING, oUpdatePersonalFolder.personalFolderHeader.FOLDER_ID.ToString(), DBManager.DBOperators.OPERATOR_EQUALS);
                        oDBManager.GetFieldValue("PERSONAL_FOLDER", "FOLDER_NAME", ref sFolderName, oDataSet);

                        // string.Equals here is ordinal and case-sensitive, so a change only in
                        // letter case counts as a different name.
                        if (!(oUpdatePersonalFolder.personalFolderHeader.FOLDER_NAME).Equals(sFolderName))//Same folder exists
                        {
                            moBaton.Messages.Add(
                                CMsgManager.GetMessage(Modules.PERSONAL_FOLDER,
                                (int)ModuleErr_Codes.PF_ALREADY_EXISTS,
                                null),
                                "", -1, -1, "", 1, null, MessageType.ERROR, null, ReturnCode.DataValidationFailure);
                            isValid = false;
                        }
                    }
                }
                // Only sent rule text is checked. The sub type falls back to the stored one when
                // the request has none, and the stored criteria id is passed rather than the sent
                // one.
                if (!string.IsNullOrEmpty(oUpdatePersonalFolder.personalFolderHeader.RULE_INTERNAL))
                {
                    try
                    {
                        // Only a DataValidationFailure result fails this check, and any other
                        // return code is accepted.
                        if (ValidatePersonalFolderRuleCriteria(oUpdatePersonalFolder.personalFolderHeader.RULE_INTERNAL,
                            Convert.ToInt32(oUpdatePersonalFolder.personalFolderHeader.OBJECT_TYPE),
                            (int)PersonalFolderModuleConfig.EXPORT,
                            oUpdatePersonalFolder.personalFolderHeader.OBJECT_SUB_TYPE == null ? iObjectType : Convert.ToInt32(oUpdatePersonalFolder.personalFolderHeader.OBJECT_SUB_TYPE),
                            "", Convert.ToInt32(oUpdatePersonalFolder.personalFolderHeader.FOLDER_ID), "", iSysCriteriaId) == ReturnCode.DataValidationFailure)
                        {
                            isValid = false;
                        }
                    }
                    catch (Exception)
                    {
                        // Any exception from the call or from its Convert.ToInt32 arguments is
                        // reported as INVALID_QUERY and lets the method continue. Exceptions
                        // elsewhere in the try block end in the outer catch instead.
                        moBaton.Messages.Add(
                                    CMsgManager.GetMessage(Modules.PERSONAL_FOLDER,
                                    (int)ModuleErr_Codes.INVALID_QUERY,
                                    null),
                                    "", -1, -1, "", 1, null, MessageType.ERROR, null, ReturnCode.DataValidationFailure);
                        isValid = false;

                    }
                }


                // Success needs every check above to have left isValid true.
                if (isValid)
                {
                    iRetVal = ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                // The exception message becomes the parameter of USER_DEFINED_EXCEPTION, and
                // iRetVal still holds the failure code.
                asParms = new List<string>();
                asParms.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PERSONAL_FOLDER, (int)ModuleErr_Codes.USER_DEFINED_EXCEPTION, asParms),
                    "", -1, -1, "", 1, null, MessageType.ERROR, null, ReturnCode.DataValidationFailure);
            }
            finally
            {
                // Runs on every exit, including the early returns inside the try block.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Final);
                oDiagnostics = null;
                oDBManager = null;
                asParms = null;
                lsSQL = null;
                lsSQLParam = null;
                results = null;
                oDataSet = null;
            }
            return iRetVal;
        }
    }

}
