/*
 * Builds and runs the SQL that lists the items of one personal folder, returned either as a keyed
 * DataResponse or as a DataSet. The method reads paging, count and field options from the request,
 * turns any filter criteria into SQL rule text, then loads the folder row (type, view mode, stored
 * rule, criteria ids). Characteristic columns, project-security flags and user settings come back
 * from one batched query. The folder type and sub-type pick a SQL template, whose positional
 * parameters are collected in lsTemp. Ordering, grouping, paging and a count query are then
 * assembled in lsTempSink, live-date tags are substituted, and the result is executed. Errors go
 * to moBaton.Messages, and ProcessStatus reaches 1 only on a full run.
 */
using System;
using System.Collections.Generic;
using System.Data; // DataSet
using System.Linq;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CPersonalFolder
    {
        #region GET
        #region PERSONAL FOLDER DETAILS
        /// <summary>
        /// Returns a DataResponse when bIsReturnTypeDataSet is false and a DataSet when it is true.
        /// With a DataResponse the rows are under the key "PF_DETAILS", with "PF_COUNT" and
        /// "PF_TOTAL_GROUPED_COUNT" added when they apply. On an early exit the caller gets an
        /// empty DataResponse or a null or partial DataSet, and the reason is recorded in
        /// moBaton.Messages rather than thrown.
        /// </summary>
        public object GetObjectPersonalFolderDetails(DataRequest oDataRequest, bool bIsReturnTypeDataSet = false)
        {
            // -1 means "not supplied". iTop and iPageSize stay -1 unless the request carries
            // ROW_COUNT or PAGE_COUNT, and any value of 0 or less turns off TOP and paging further
            // down.
            int iObjectId = -1, iTop = -1, iPageSize = -1;
            string sRuleInternal = string.Empty;
            // The count query is added by default. A GET_COUNT=false property removes it, which
            // also changes how the grouped query is merged into the result near the end.
            bool bReturnCount = true;
            string sListOfFields = string.Empty;

            List<string> lstGroupByFields = null;

            DataSet odsPF = null;

            string sOrderByFields = "";
            bool bAllowDirtyReads = true;

            DataSet odsRuleText = null;
            string sCustomCriteria = string.Empty;

            DataResponse oDataResponse = new DataResponse();
            Dictionary<string, string> odicSQLList = null;

            CDiagnostics oWrenchDiagnostics = new CDiagnostics(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CDBManager oWrenchDataManager = null;

            DataSet odsPFDetails = null, odsFolderSettings = null, odsConfigSchema = null, odsTemp = null,
                odsPersonalFolderCustomCriteria = null;

            List<string> lsMessage = null;
            List<string> lsTemp = null;
            List<string> lsTempCount = null;
            List<string> lsTempSink = null;
            List<string> lstRequiredFields = new List<string>();

            string sFilter = "", sSQL = string.Empty, sSQLCount = string.Empty, sListOfChar = string.Empty, sFolderName = string.Empty;

            int iFolderType = -1, iViewMode = -1, iEnableProjSecurity = -1, iShowProjIndependentDocs = -1, iObjectSubType = -1,
                iCriteriaId = -1, iDispCustLovDesc = -1, iMaxLevel = -1, iOriginWiseDocAccess = -1, iUserOrigin = -1, iCustomCriteriaId = -1;
            string sFolderRuleInternal = string.Empty, sFalseCondition = string.Empty, sReportingUsers = string.Empty,
                sListOfAttributes = string.Empty, sCurrentLoginOriginCode = string.Empty, sOriginCondition = string.Empty;
            // sOrderByField keeps the caller's own sort text. sOrderByFields is later filled with
            // a default sort when empty, so the error fallback uses sOrderByField to tell whether
            // a caller-supplied ORDER BY has to be undone.
            string sOrderByField = sOrderByFields;
            bool bIsCountOnlyRows = false;
            string sOriginCode = string.Empty, sOriginName = string.Empty;
            int iLoginOrigin = -1;

            // Markers that the templates may contain. Enum ToString yields the member name, so
            // sTag reads "_#WRENCH_TAG_START#_LIVE_BY_DAY_#WRENCH_TAG_END#_". Just before
            // execution, every query in lsTempSink and the group query have the first marker
            // replaced by the user or login name and the second by sCurrentDate.
            string sTag = "_#WRENCH_TAG_START#_" + CEnumerator.PersonalFolder.LiveCriteria.LIVE_BY_DAY.ToString() + "_#WRENCH_TAG_END#_";
            string sTag2 = "_#WRENCH_TAG_START#_" + CEnumerator.PersonalFolder.LiveCriteria.LIVE_BY_WEEK.ToString() + "_#WRENCH_TAG_END#_";
            string sCurrentDate = oTools.GetDate(Wrench_Shared.CEnumerator.TimeAccuracy.ONLY_DATE, false);
            CUtility oUtility = new CUtility(ref moBaton);
            CWorkBreakdownStructure oWorkBreakdownStructure = new CWorkBreakdownStructure(ref moBaton);

            string sDropTempTable = string.Empty, sAppend = string.Empty, sRequiredFields = string.Empty;
            List<string> lstFields = null, lsTaskTemp = null;
            string sSecurityStringForTransmittal = string.Empty;
            int iLevelDispStyle = 0, iRestrictDocVisibilityToUser = 0;
            string sTempSink = string.Empty, sDocProjIds = string.Empty, sGroup = string.Empty, sSQLGroup = string.Empty, sTransmittalAccess = string.Empty;
            List<string> lsProjSecurity = null;
            string sProjSecurityQuery = string.Empty, sCharFields = string.Empty, sOtherFields = string.Empty, sTempJoin = string.Empty, sTempSelect = string.Empty;
            string[] arrFields = null;
            string sProjSecurity = string.Empty, sDefaultSortField = string.Empty;

            try
            {
                // Marked as failed up front. Every early return, and the outer catch, leave -1 in
                // place, so callers can rely on 1 only when execution reaches the end of the try
                // block.
                moBaton.Messages.ProcessStatus = -1;

                oWrenchDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ENTER);
                oWrenchDataManager = new CDBManager(ref moBaton);

                if (iObjectId < -8)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 2, null, (int)CEnumerator.MessageType.ERROR), "", -1, -1, "");
                    return oDataResponse;
                }

                string sFieldName;
                // Only values boxed as long or bool are read, and other types are silently
                // ignored. For example, a FOLDER_ID passed as int leaves iObjectId at -1. A long
                // outside the int range makes Convert.ToInt32 throw, which the outer catch records
                // as message 1. Property names are compared upper-cased, so "folder_id" also
                // matches.
                for (int iIndex = 0; iIndex < oDataRequest.objectProperties.Count; iIndex++)
                {
                    if (oDataRequest.objectProperties[iIndex].PROPERTY.ToUpper() == "FOLDER_ID" && oDataRequest.objectProperties[iIndex].PROPERTY_VALUE is long) { iObjectId = Convert.ToInt32((long)oDataRequest.objectProperties[iIndex].PROPERTY_VALUE); }
                    else if (oDataRequest.objectProperties[iIndex].PROPERTY.ToUpper() == "ROW_COUNT" && oDataRequest.objectProperties[iIndex].PROPERTY_VALUE is long) { iTop = Convert.ToInt32((long)oDataRequest.objectProperties[iIndex].PROPERTY_VALUE); }
                    else if (oDataRequest.objectProperties[iIndex].PROPERTY.ToUpper() == "PAGE_COUNT" && oDataRequest.objectProperties[iIndex].PROPERTY_VALUE is long) { iPageSize = Convert.ToInt32((long)oDataRequest.objectProperties[iIndex].PROPERTY_VALUE); }
                    else if (oDataRequest.objectProperties[iIndex].PROPERTY.ToUpper() == "GET_COUNT" && oDataRequest.objectProperties[iIndex].PROPERTY_VALUE is bool) { bReturnCount = (bool)oDataRequest.objectProperties[iIndex].PROPERTY_VALUE; }
                    else if (oDataRequest.objectProperties[iIndex].PROPERTY.ToUpper() == "ALLOW_DIRTY_READS" && oDataRequest.objectProperties[iIndex].PROPERTY_VALUE is bool) { bAllowDirtyReads = (bool)oDataRequest.objectProperties[iIndex].PROPERTY_VALUE; }
                }

                // Every comma-separated piece of every filter property must, after trimming,
                // contain only letters, digits, '_' or '.'. For example, "DOC_NO, D.TITLE" passes,
                // while "DOC NO" fails because of the inner space. Empty pieces pass because All
                // over no characters is true. A failure throws ArgumentException, which ends in
                // the outer catch as message 1.
                if (oDataRequest.filterProperties != null && oDataRequest.filterProperties.Any(p => p != null && p.Split(',').Any(f => !f.Trim().All(c => char.IsLetterOrDigit(c) || c == '_' || c == '.')))) { throw new ArgumentException("Invalid filter property name."); }
                if (oDataRequest.filterProperties != null && oDataRequest.filterProperties.Count > 0) { sListOfFields = String.Join(",", oDataRequest.filterProperties); }
                // Group-by entries that IsPlainSqlField rejects are dropped rather than reported.
                // If none survive, the list is empty, and every later group-by check also tests
                // Count > 0.
                if (oDataRequest.groupByProperties != null && oDataRequest.groupByProperties.Count > 0) { lstGroupByFields = oDataRequest.groupByProperties.Where(f => IsPlainSqlField(f, false)).ToList(); }
                // Sort entries are split on commas before filtering, so "A DESC,B" is checked as
                // "A DESC" and "B" separately, and only accepted pieces are re-joined.
                // sOrderByField takes the same filtered text so the fallback can find it in the
                // built query.
                if (oDataRequest.sortByProperties != null && oDataRequest.sortByProperties.Count > 0) { sOrderByFields = String.Join(",", oDataRequest.sortByProperties.Where(f => f != null).SelectMany(f => f.Split(',')).Where(f => IsPlainSqlField(f, true))); sOrderByField = sOrderByFields; }


                // Each criterion becomes one row of the schema's first table, keyed by SL_NO. Its
                // list values become rows of the second table carrying the same SL_NO, so
                // GenerateRuleText can pair them. Empty optional strings are skipped, which leaves
                // those columns at their schema defaults.
                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    odsRuleText = oUtility.GetSchemaRuleText();

                    for (int iIndex = 0; iIndex < oDataRequest.filterCriteria.Count; iIndex++)
                    {
                        DataRow oRow = odsRuleText.Tables[0].NewRow();
                        oRow["OPERATION_ID"] = (int)CEnumerator.CustomSearchOperationTypes.SEARCH;
                        oRow["OBJECT_ID"] = iObjectId;
                        oRow["SL_NO"] = oDataRequest.filterCriteria[iIndex].SL_NO;
                        oRow["OPERATOR"] = oDataRequest.filterCriteria[iIndex].OPERATOR;
                        oRow["PROPERTY_ID"] = oDataRequest.filterCriteria[iIndex].PROPERTY;
                        oRow["PROPERTY_TYPE"] = oDataRequest.filterCriteria[iIndex].PROPERTY_TYPE;
                        if (!string.IsNullOrEmpty(oDataRequest.filterCriteria[iIndex].PROPERTY_VALUE))
                            oRow["PROPERTY_VALUE"] = oDataRequest.filterCriteria[iIndex].PROPERTY_VALUE;
                        if (!string.IsNullOrEmpty(oDataRequest.filterCriteria[iIndex].CONDITION_START1))
                            oRow["CONDITION1"] = oDataRequest.filterCriteria[iIndex].CONDITION_START1;
                        if (!string.IsNullOrEmpty(oDataRequest.filterCriteria[iIndex].CONDITION_START2))
                            oRow["CONDITION2"] = oDataRequest.filterCriteria[iIndex].CONDITION_START2;
                        if (!string.IsNullOrEmpty(oDataRequest.filterCriteria[iIndex].CONDITION_END2))
                            oRow["CONDITION3"] = oDataRequest.filterCriteria[iIndex].CONDITION_END2;
                        odsRuleText.Tables[0].Rows.Add(oRow);

                        // Example: a criterion with SL_NO 2 and key values ["A","B"] adds two
                        // parameter rows, (2,"A") and (2,"B").
                        if (oDataRequest.filterCriteria[iIndex].PROPERTY_KEY_VALUE != null && oDataRequest.filterCriteria[iIndex].PROPERTY_KEY_VALUE.Count > 0)
                        {
                            for (int kIndex = 0; kIndex < oDataRequest.filterCriteria[iIndex].PROPERTY_KEY_VALUE.Count; kIndex++)
                            {
                                DataRow oParameterRow = odsRuleText.Tables[1].NewRow();
                                oParameterRow["SL_NO"] = oDataRequest.filterCriteria[iIndex].SL_NO;
                                oParameterRow["PROPERTY_KEY_VALUE"] = oDataRequest.filterCriteria[iIndex].PROPERTY_KEY_VALUE[kIndex];
                                odsRuleText.Tables[1].Rows.Add(oParameterRow);
                            }
                        }
                    }

                    // CHECK WHETHER ANY FIELDS ARE WRONGLY FORMATTED
                    if (oUtility.GenerateRuleText(CEnumerator.Objects.DOCMGR, odsRuleText, ref sRuleInternal, ref sCustomCriteria,
                        CEnumerator.Utilities.RuleType.SQL) == CEnumerator.ReturnCode.FAILURE)
                        return oDataResponse;

                    // The raw sFilterCondition is ANDed on only when the criteria produced rule
                    // text. If GenerateRuleText returns an empty rule, the raw condition is
                    // dropped in this branch.
                    if (!string.IsNullOrEmpty(oDataRequest.sFilterCondition) && !string.IsNullOrEmpty(sRuleInternal) && oDataRequest.sFilterCondition.Trim().Length > 0)
                        sRuleInternal += " AND (" + oDataRequest.sFilterCondition + ") ";
                }
                else
                {

                    // Without criteria, the raw condition alone becomes the rule, wrapped in
                    // brackets. Further down it is wrapped again with a leading AND.
                    if (!string.IsNullOrEmpty(oDataRequest.sFilterCondition) && oDataRequest.sFilterCondition.Trim().Length > 0)
                        sRuleInternal = " (" + oDataRequest.sFilterCondition + " ) ";
                }


                // sFilter is passed only to GetCustomPersonalFolderSQL. The other templates apply
                // iTop through MakeDistinct or MakePageWise instead.
                if (iTop > 0)
                    sFilter = " TOP " + iTop;

                #region Get the PERSONAL_FOLDER
                lsTemp = new List<string>();
                lsTemp.Add(iObjectId.ToString());
                // The folder id is the only template argument. If no folder row comes back,
                // message 66 is recorded and an empty response is returned before any
                // folder-specific work.
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.ADMINISTRATION, (int)SQLMgr.ADMINISTRATION.GET_PERSONAL_FOLDERS, lsTemp);
                #endregion


                #region Execute the SQL and Run the query
                if (sSQL.Length > 0)
                {
                    odsPFDetails = new DataSet();
                    odsPFDetails = oWrenchDataManager.GetData(sSQL, false);
                    // Only the first row is used, and TryParse leaves a field at 0 when its text
                    // is not numeric.
                    if (odsPFDetails == null || odsPFDetails.Tables.Count == 0 || odsPFDetails.Tables[0].Rows.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 66, null, (int)CEnumerator.MessageType.ERROR), "", -1, -1, "");
                        return oDataResponse;
                    }
                    Int32.TryParse(odsPFDetails.Tables[0].Rows[0]["OBJECT_TYPE"].ToString(), out iFolderType);
                    Int32.TryParse(odsPFDetails.Tables[0].Rows[0]["VIEW_MODE"].ToString(), out iViewMode); // 0: ADD, 1: READ, 2: UPDATE, 3: DELETE
                    sFolderName = odsPFDetails.Tables[0].Rows[0]["FOLDER_NAME"].ToString();
                    sFolderRuleInternal = odsPFDetails.Tables[0].Rows[0]["RULE_INTERNAL"].ToString();
                    // Single quotes in the stored rule are swapped for the marker text, because
                    // the rule is later passed as a GetSQL parameter. The same swap is applied to
                    // every SQL fragment that is embedded into another template below. Wrapping in
                    // brackets keeps an OR inside the rule grouped. For example, "A=1 OR B=2"
                    // becomes "(A=1 OR B=2)".
                    sFolderRuleInternal = sFolderRuleInternal.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*");
                    if (sFolderRuleInternal.Length > 0)
                        sFolderRuleInternal = "(" + sFolderRuleInternal + ")";

                    Int32.TryParse(odsPFDetails.Tables[0].Rows[0]["OBJECT_SUB_TYPE"].ToString(), out iObjectSubType);
                    // A stored criterion id of 0 is normalised to -1, so "0" and "no value" follow
                    // the same path in the later comparisons against LiveCriteria.UNASSIGNED.
                    if (odsPFDetails.Tables[0].Rows[0]["SYS_CRITERIA_ID"] != DBNull.Value && odsPFDetails.Tables[0].Rows[0]["SYS_CRITERIA_ID"].ToString().Length > 0)
                    {
                        Int32.TryParse(odsPFDetails.Tables[0].Rows[0]["SYS_CRITERIA_ID"].ToString(), out iCriteriaId);
                        if (iCriteriaId == 0)
                            iCriteriaId = -1;
                    }

                    if (odsPFDetails.Tables[0].Rows[0]["CUST_CRITERIA_ID"] != DBNull.Value && odsPFDetails.Tables[0].Rows[0]["CUST_CRITERIA_ID"].ToString().Length > 0)
                    {
                        Int32.TryParse(odsPFDetails.Tables[0].Rows[0]["CUST_CRITERIA_ID"].ToString(), out iCustomCriteriaId);
                        // A positive custom criterion id replaces the folder's own rule with the
                        // CUST_CRITERIA_INTERNAL text of that criterion. The replacement gets the
                        // same quote swap and bracket wrapping. A zero or negative id keeps the
                        // folder rule.
                        if (iCustomCriteriaId > 0)
                        {
                            odsPersonalFolderCustomCriteria = new DataSet();

                            CSQLManager.MakeParm(ref odsPersonalFolderCustomCriteria, "CUST_CRITERIA_ID", CEnumerator.DBManager.DataTypes.INTEGER, iCustomCriteriaId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            oWrenchDataManager.GetFieldValue<string>("PERSONAL_FOLDER_CUSTOM_CRITERIA", "CUST_CRITERIA_INTERNAL", ref sFolderRuleInternal, odsPersonalFolderCustomCriteria);
                            sFolderRuleInternal = sFolderRuleInternal.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*");
                            if (sFolderRuleInternal.Length > 0)
                                sFolderRuleInternal = "(" + sFolderRuleInternal + ")";
                        }
                    }
                }
                #endregion

                #region CHARACTERISTICS AND SECURITY SETTINGS

                lsTemp = new List<string>();
                lsTempSink = new List<string>();
                sSQL = string.Empty;
                // Selects the type argument for the characteristic-list query. MATERIAL folders
                // ask with "5", TRANSMITTAL_HISTORY folders with "0", and every other folder with
                // its own type number.
                if (iFolderType == (int)CEnumerator.FolderType.MATERIAL)
                    lsTemp.Add("5");
                else if (iFolderType == (int)CEnumerator.FolderType.TRANSMITTAL_HISTORY)
                    lsTemp.Add("0");
                else
                    lsTemp.Add(iFolderType.ToString());
                // A failed read of this setting throws NucleusException, so the whole call ends in
                // the outer catch before any folder query is built.
                if (oWrenchDataManager.GetFieldValue<int>("SYS_CONFIG", "DISP_CUST_LOV_DESC", ref iDispCustLovDesc) == CEnumerator.ReturnCode.FAILURE)
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 67, null, (int)CEnumerator.MessageType.ERROR));

                lsTempSink.Add(CSQLManager.GetSQL(CEnumerator.Modules.CUSTOMIZATION, (int)SQLMgr.CUSTOMIZATION.GET_CHAR_LIST, lsTemp));
                lsTemp.Clear();
                lsTemp.Add(moBaton.msLoginName);
                // The batch result tables follow the order queries are added. Table 0 is the
                // characteristic list and table 1 is the login user's row. Table 2, when present,
                // is the user level for DOCMGR folders or a second characteristic list for
                // transmittal folders with a criterion. Folder type is one value, so at most one
                // of these is added.
                lsTempSink.Add(CSQLManager.GetSQL(CEnumerator.Modules.ADMINISTRATION, (int)SQLMgr.ADMINISTRATION.GET_SELECTED_USER, lsTemp));

                if (iFolderType == (int)CEnumerator.FolderType.DOCMGR)
                {
                    lsTemp = new List<string>();
                    lsTemp.Add("GD");
                    lsTemp.Add("0");
                    lsTempSink.Add(CSQLManager.GetSQL(CEnumerator.Modules.ORGANIZATION_STRUCTURE, (int)SQLMgr.ORGANIZATION_STRUCTURE.GET_USER_LEVEL, lsTemp));
                }

                if (iCriteriaId != (int)CEnumerator.LiveCriteria.UNASSIGNED && iFolderType == (int)CEnumerator.FolderType.TRANSMITTAL)
                {
                    lsTemp = new List<string>();
                    lsTemp.Add("0");
                    lsTempSink.Add(CSQLManager.GetSQL(CEnumerator.Modules.CUSTOMIZATION, (int)SQLMgr.CUSTOMIZATION.GET_CHAR_LIST, lsTemp));
                }

                if (lsTempSink.Count > 0)
                {
                    odsFolderSettings = new DataSet();
                    odsFolderSettings = oWrenchDataManager.GetData(lsTempSink, false);
                    if (odsFolderSettings != null && odsFolderSettings.Tables.Count > 0 && odsFolderSettings.Tables[0].Rows.Count > 0)
                    {
                        // A leading comma lets the list be appended directly after a template's
                        // fixed columns. For example, "CHAR_A,CHAR_B" becomes ",CHAR_A,CHAR_B".
                        sListOfChar = odsFolderSettings.Tables[0].Rows[0]["CHAR_LIST"].ToString();
                        if (sListOfChar.Length > 0)
                        {
                            sListOfChar = sListOfChar.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*");
                            sListOfChar = "," + sListOfChar;
                        }
                    }

                    if (odsFolderSettings != null && odsFolderSettings.Tables.Count > 1 && odsFolderSettings.Tables[1].Rows.Count > 0)
                    {
                        // Without a user row, both flags stay -1, which matches neither Bool.TRUE
                        // nor Bool.FALSE in the project-security checks below.
                        Int32.TryParse(odsFolderSettings.Tables[1].Rows[0]["ENABLE_PROJ_SECURITY"].ToString(), out iEnableProjSecurity);
                        Int32.TryParse(odsFolderSettings.Tables[1].Rows[0]["SHOW_PROJ_INDEPENDENT_DOCS"].ToString(), out iShowProjIndependentDocs);
                    }

                    // The transmittal characteristic list is merged into the main one, keeping a
                    // single leading comma. For example, ",CHAR_A" plus "CHAR_T" gives
                    // ",CHAR_A,CHAR_T", and an empty main list gives ",CHAR_T".
                    if (iFolderType == (int)CEnumerator.FolderType.TRANSMITTAL && odsFolderSettings != null && odsFolderSettings.Tables.Count > 2 && odsFolderSettings.Tables[2].Rows.Count > 0)
                    {
                        string sTempCharList = odsFolderSettings.Tables[2].Rows[0]["CHAR_LIST"].ToString();
                        if (sTempCharList.Length > 0)
                        {
                            sTempCharList = sTempCharList.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*");
                            if (sListOfChar.Length > 0)
                                sListOfChar = sListOfChar + "," + sTempCharList;
                            else
                                sListOfChar = "," + sTempCharList;
                        }
                    }

                    // For non-transmittal folders, table 2 can only be the GET_USER_LEVEL result,
                    // so its LEVEL value is kept for the folder-cycle template.
                    if (iFolderType != (int)CEnumerator.FolderType.TRANSMITTAL && odsFolderSettings != null && odsFolderSettings.Tables.Count > 2 && odsFolderSettings.Tables[2].Rows.Count > 0)
                        sReportingUsers = odsFolderSettings.Tables[2].Rows[0]["LEVEL"].ToString();
                }
                #endregion

                if (iFolderType == (int)CEnumerator.FolderType.WBS)
                {
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, (int)SQLMgr.UTILITIES.GET_AREA_CONFIG_INTERNAL, (List<string>)null);
                    odsConfigSchema = new DataSet();
                    odsConfigSchema = oWrenchDataManager.GetData(sSQL, false);
                    if (odsConfigSchema.Tables[0].Rows.Count > 0)
                    {
                        // The loop is inclusive, so MAX_LEVEL+1 area levels are listed, and a
                        // non-numeric MAX_LEVEL parses to 0, giving one level. For example, with
                        // MAX_LEVEL 1 the text is ", OAC.LEVEL_0 AREA_LEVEL_0, OAC.LEVEL_DESC_0
                        // AREA_DESC_LEVEL_0, OAC.LEVEL_1 AREA_LEVEL_1, OAC.LEVEL_DESC_1
                        // AREA_DESC_LEVEL_1".
                        int.TryParse(odsConfigSchema.Tables[0].Rows[0]["MAX_LEVEL"].ToString(), out iMaxLevel);

                        for (int iIndex = 0; iIndex <= iMaxLevel; iIndex++)
                        {
                            sListOfAttributes += ", OAC.LEVEL_" + iIndex +
                                " AREA_LEVEL_" + iIndex + ", OAC.LEVEL_DESC_" +
                                iIndex + " AREA_DESC_LEVEL_" + iIndex;
                        }
                    }
                }
                else if (iFolderType == (int)CEnumerator.FolderType.DOCMGR ||
                    (iCriteriaId != (int)CEnumerator.LiveCriteria.UNASSIGNED && iFolderType == (int)CEnumerator.FolderType.TRANSMITTAL))
                {

                    // Document and criteria-based transmittal folders build the same area columns,
                    // but from the ORDER_AREA alias and only for the ALL sub-type or an unset
                    // sub-type. Other sub-types get no area columns.
                    if (iObjectSubType == (int)CEnumerator.LiveCriteria.ALL ||
                        iObjectSubType == -1)
                    {
                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, (int)SQLMgr.UTILITIES.GET_AREA_CONFIG_INTERNAL, (List<string>)null);
                        odsConfigSchema = new DataSet();
                        odsConfigSchema = oWrenchDataManager.GetData(sSQL, false);
                        if (odsConfigSchema.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(odsConfigSchema.Tables[0].Rows[0]["MAX_LEVEL"].ToString(), out iMaxLevel);

                            for (int iIndex = 0; iIndex <= iMaxLevel; iIndex++)
                            {
                                sListOfAttributes += ", ORDER_AREA.LEVEL_" + iIndex +
                                    " AREA_LEVEL_" + iIndex + ", ORDER_AREA.LEVEL_DESC_" +
                                    iIndex + " AREA_DESC_LEVEL_" + iIndex;
                            }
                        }
                    }
                }

                if (sRuleInternal.Length > 0)
                {
                    // From here, a non-empty sRuleInternal always starts with " AND ". It can
                    // therefore be appended after an existing condition, and the error fallback
                    // can search for this exact text to replace it.
                    sRuleInternal = " AND " + " ( " + sRuleInternal + " ) ";
                }

                lsTempSink.Clear();

                // Split the requested fields into document characteristics and plain fields
                if (sListOfFields.Length > 0 && iFolderType == (int)CEnumerator.FolderType.DOCMGR)
                {
                    if (iObjectSubType == (int)CEnumerator.LiveCriteria.ALL || iObjectSubType == -1 ||
                        iObjectSubType == (int)CEnumerator.LiveCriteria.MY_VERIFY || iObjectSubType == (int)CEnumerator.LiveCriteria.MY_DIRTY)
                    {
                        // Fields are matched on their exact text, so a piece with a leading space
                        // is treated as a plain field. For example, "DOC_NO,CHAR_COLOR_000,TITLE"
                        // gives sCharFields "CHAR_COLOR_000" and sOtherFields "DOC_NO,TITLE".
                        arrFields = sListOfFields.Split(',');
                        for (int iIndex = 0; arrFields.Length > iIndex; iIndex++)
                        {
                            if (arrFields[iIndex].StartsWith("CHAR_") && arrFields[iIndex].EndsWith("_000"))
                            {
                                if (sCharFields.Length == 0)
                                    sCharFields = arrFields[iIndex];
                                else
                                    sCharFields += "," + arrFields[iIndex];
                            }
                            else if (sOtherFields.Length == 0)
                                sOtherFields = arrFields[iIndex];
                            else
                                sOtherFields += "," + arrFields[iIndex];
                        }

                        if (sCharFields.Length > 0)
                        {
                            // The temp table name is unique per folder and user. For example,
                            // folder 12 and user 7 give [#TEMP_12_7]. Characteristic columns are
                            // then read by joining CUSTOM_DOC_CHAR_DETAILS onto the temp rows by
                            // ITEM_ID, instead of from the main query.
                            sTempJoin = "[#TEMP_" + iObjectId + "_" + moBaton.iUserId + "] LEFT JOIN CUSTOM_DOC_CHAR_DETAILS CDCD ON CDCD.OBJECT_ID = [#TEMP_" + iObjectId + "_" + moBaton.iUserId + "].ITEM_ID";
                            sTempSelect = "[#TEMP_" + iObjectId + "_" + moBaton.iUserId + "].*," + sCharFields;
                        }
                    }
                }

                // This statement is prefixed to the temp-table paging query, so a table left from
                // an earlier call by the same user and folder is dropped before SELECT INTO
                // recreates it.
                sDropTempTable = "IF OBJECT_ID('TEMPDB..[#TEMP_" + iObjectId + "_" + moBaton.iUserId + "]') IS NOT NULL DROP TABLE [#TEMP_" + iObjectId + "_" + moBaton.iUserId + "];\n";
                // The origin id and code fetched here are used only by the DOCMGR folder-cycle
                // template, which passes an empty code for internal users.
                oUtility.GetUserOrigin(moBaton.msLoginName, ref iLoginOrigin, ref sOriginName, ref sOriginCode);

                #region SECURITY CONDITION

                if (iFolderType == (int)CEnumerator.FolderType.DOCMGR)
                {
                    // A failed read of the origin-restriction setting stops the call with message
                    // 65, unlike the visibility setting below, which falls back to FALSE.
                    if (oWrenchDataManager.GetFieldValue<int>("CONFIG_DOC", "RESTRICT_ORIGIN_WISE_DOC_ACCESS", ref iOriginWiseDocAccess) != CEnumerator.ReturnCode.SUCCESS)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 65, null, (int)CEnumerator.MessageType.ERROR), "", -1, -1, "");
                        return oDataResponse;
                    }

                    if (iOriginWiseDocAccess == (int)CEnumerator.Bool.TRUE)
                    {
                        lsTemp = new List<string>();
                        lsTemp.Add(moBaton.msLoginName);

                        odsTemp = new DataSet();
                        odsTemp = oWrenchDataManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.ADMINISTRATION, (int)SQLMgr.ADMINISTRATION.GET_SELECTED_USER, lsTemp), "DISPLN_CODE,ORIGIN_CODE"), false);

                        if (odsTemp == null || odsTemp.Tables.Count <= 0 || odsTemp.Tables[0].Rows.Count <= 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 68, null, (int)CEnumerator.MessageType.ERROR), "", -1, -1, "");
                            return oDataResponse;
                        }

                        sCurrentLoginOriginCode = odsTemp.Tables[0].Rows[0]["ORIGIN_CODE"].ToString().Trim();
                        // Maps the one-letter origin code to the UserOrigin value. An unmatched
                        // code leaves iUserOrigin at -1, which takes the non-internal branch and
                        // is passed to the origin query as -1.
                        switch (sCurrentLoginOriginCode)
                        {
                            case "I": iUserOrigin = (int)CEnumerator.UserOrigin.INTERNAL;
                                break;

                            case "V": iUserOrigin = (int)CEnumerator.UserOrigin.VENDOR;
                                break;

                            case "C": iUserOrigin = (int)CEnumerator.UserOrigin.CLIENT;
                                break;

                            case "O": iUserOrigin = (int)CEnumerator.UserOrigin.OPERATOR;
                                break;
                        }

                        // Only non-internal users get an origin condition. It is built from their
                        // discipline code and origin, and is passed to the document templates
                        // after the quote swap.
                        if (iUserOrigin != (int)CEnumerator.UserOrigin.INTERNAL)
                        {
                            lsTemp = new List<string>();
                            lsTemp.Add(odsTemp.Tables[0].Rows[0]["DISPLN_CODE"].ToString());
                            lsTemp.Add(iUserOrigin.ToString());
                            sOriginCondition = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT, (int)SQLMgr.PROJECT.GET_ORIGIN_CODE_FOR_LOGIN_USER, lsTemp);
                        }
                    }

                    if (oWrenchDataManager.GetFieldValue<int>("SYS_CONFIG", "RESTRICT_DOC_VISIBLITY_TO_USER", ref iRestrictDocVisibilityToUser) != CEnumerator.ReturnCode.SUCCESS)
                        iRestrictDocVisibilityToUser = (int)CEnumerator.Bool.FALSE;

                    if (iRestrictDocVisibilityToUser == (int)CEnumerator.Bool.TRUE)
                    {
                        // With project security on, the project-id query for the user is embedded
                        // into the country/project query. Otherwise sDocProjIds stays empty and
                        // the country/project query is built with an empty project part.
                        if (iEnableProjSecurity == (int)CEnumerator.Bool.TRUE)
                        {
                            lsTemp = new List<string>();
                            lsTemp.Add("DOC_INFO.ORDER_ID");
                            lsTemp.Add(moBaton.msLoginName);
                            sDocProjIds = CSQLManager.GetSQL(CEnumerator.Modules.DOC_MGR, (int)SQLMgr.DOC_MGR.GET_DOC_PROJ_IDS_FOR_USER, lsTemp);
                            sDocProjIds = sDocProjIds.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*");
                        }
                        lsTemp = new List<string>();
                        lsTemp.Add(moBaton.msLoginName);
                        lsTemp.Add(sDocProjIds);
                        sTempSink = CSQLManager.GetSQL(CEnumerator.Modules.DOC_MGR, (int)SQLMgr.DOC_MGR.GET_DOC_COUNTRY_PROJ_IDS, lsTemp);
                        sTempSink = sTempSink.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*");
                    }
                }

                if (iFolderType == (int)CEnumerator.FolderType.WBS)
                {
                    // The return code is ignored, so a failed read leaves the style at 0 and the
                    // matching case, or the default, is used. COMBO_ONLY and the default produce
                    // the same query, and only SUMMARISED_CODE selects the summarised one.
                    oWrenchDataManager.GetFieldValue<int>("CONFIG_WBS", "WBS_LEVEL_DISPLAY_STYLE", ref iLevelDispStyle);

                    lsTemp = new List<string>();
                    lsTemp.Add("WD.");

                    switch (iLevelDispStyle)
                    {
                        case (int)CEnumerator.WBSLevelDisplay.COMBO_ONLY: sSecurityStringForTransmittal = CSQLManager.GetSQL(CEnumerator.Modules.TEMPLATES, (int)SQLMgr.PROJECT_FOLDER_OPTIONS.REPORTING_WBS_QUERY, lsTemp); break;
                        case (int)CEnumerator.WBSLevelDisplay.SUMMARISED_CODE: sSecurityStringForTransmittal = CSQLManager.GetSQL(CEnumerator.Modules.TEMPLATES, (int)SQLMgr.PROJECT_FOLDER_OPTIONS.REPORTING_SUMMARISED_WBS_QUERY, lsTemp); break;
                        default: sSecurityStringForTransmittal = CSQLManager.GetSQL(CEnumerator.Modules.TEMPLATES, (int)SQLMgr.PROJECT_FOLDER_OPTIONS.REPORTING_WBS_QUERY, lsTemp); break;
                    }
                }
                #endregion SECURITY CONDITION

                if (iObjectSubType == (int)CEnumerator.LiveCriteria.MY_VERIFY || iObjectSubType == (int)CEnumerator.LiveCriteria.MY_DIRTY)
                {
                    if (sListOfChar.Length > 0)
                    {
                        if (sListOfChar.StartsWith(","))
                            sListOfChar = sListOfChar.TrimStart(',');

                        lsTemp.Add("," + string.Join(",", sListOfChar.Split(',').Select(c => "CUSTOM_OBJECT_CHAR_DETAILS." + c).ToArray())
                            + "," + string.Join(",", sListOfChar.Split(',').Select(c => "MAIN_DOC_COCD." + c + " MAIN_DOC_" + c).ToArray()));
                    }

                    if (sCharFields.Length > 0)
                    {
                        if (sCharFields.StartsWith(","))
                            sCharFields = sCharFields.TrimStart(',');

                        lsTemp.Add("," + string.Join(",", sCharFields.Split(',').Select(c => "CUSTOM_OBJECT_CHAR_DETAILS." + c).ToArray())
                            + "," + string.Join(",", sCharFields.Split(',').Select(c => "MAIN_DOC_COCD." + c + " MAIN_DOC_" + c).ToArray()));
                    }
                }

                // For deleted items, lsTemp holds only the language-specific description column
                // and one condition. View mode 0 passes "1=1", and modes 1, 2 and 3 pass "1=0".
                if (iObjectSubType == (int)CEnumerator.LiveCriteria.MY_DELETED)
                {
                    lsTemp = new List<string>();
                    lsTemp.Add(oTools.GetLanguageSpecificField("OBJECT_TYPE_DESC"));
                    sFalseCondition = "1=0";
                    sFolderRuleInternal = "1=1";

                    if (iViewMode == 0)
                        lsTemp.Add(sFolderRuleInternal);
                    else if (iViewMode == 2)
                        lsTemp.Add(sFalseCondition);
                    else if (iViewMode == 1)
                        lsTemp.Add(sFalseCondition);
                    else if (iViewMode == 3)
                        lsTemp.Add(sFalseCondition);

                    // Any login other than "ADMIN" is limited to rows it deleted. The check is a
                    // case-sensitive string comparison, and the clause is appended to the caller's
                    // rule.
                    if (moBaton.msLoginName != "ADMIN")
                        sRuleInternal = sRuleInternal + " AND " + " ( FID.DELETED_BY=" + moBaton.iUserId + " ) ";
                }
                else
                {
                    lsTemp = new List<string>();
                    sFalseCondition = " 1=0 ";

                    // Slot 0 is the extra select-list text. When characteristic fields are
                    // requested and there is no paging, or there is grouping, they are selected
                    // directly with the area columns. When a field list is given for a DOCMGR
                    // folder, only area columns are added and characteristics come through the
                    // temp-table join. In the other cases, every folder characteristic is added.
                    if (sCharFields.Length > 0 && iPageSize <= 0)
                        lsTemp.Add("," + sCharFields + sListOfAttributes);
                    else if (sCharFields.Length > 0 && lstGroupByFields != null && lstGroupByFields.Count > 0)
                        lsTemp.Add("," + sCharFields + sListOfAttributes);
                    else if (sListOfFields.Length > 0)
                    {
                        if (iFolderType == (int)CEnumerator.FolderType.DOCMGR)
                            lsTemp.Add(sListOfAttributes);
                        else
                            lsTemp.Add(sListOfChar + sListOfAttributes);
                    }
                    else
                        lsTemp.Add(sListOfChar + sListOfAttributes);

                    // ISSUE_HISTORY templates take no folder id. From here on, their parameter
                    // positions are one lower than for other folder types.
                    if (iFolderType != (int)CEnumerator.FolderType.ISSUE_HISTORY)
                        lsTemp.Add(iObjectId.ToString());

                    // An empty folder rule without a criterion becomes the false condition, so
                    // such a folder returns no rows from that clause. With a criterion it becomes
                    // "1=1", leaving the selection to the criterion SQL.
                    if (sFolderRuleInternal.Length == 0 && iCriteriaId == (int)CEnumerator.LiveCriteria.UNASSIGNED)
                        sFolderRuleInternal = sFalseCondition;
                    else if (sFolderRuleInternal.Length == 0 && iCriteriaId != (int)CEnumerator.LiveCriteria.UNASSIGNED)
                        sFolderRuleInternal = "1=1";

                    // View modes 0 and 2 pass the folder rule, while 1 and 3 pass the false
                    // condition. Modes 0 and 1 then pass the folder id, and 2 and 3 pass "-1".
                    // CORRESPONDENCE and TASK_DETAILS pass the login name instead, and WBS passes
                    // nothing. Any other view mode adds neither entry, which shifts every later
                    // position down by two.
                    if (iViewMode == 0) //ADD MODE
                    {
                        lsTemp.Add(sFolderRuleInternal);
                        if (iFolderType == (int)CEnumerator.FolderType.CORRESPONDENCE || iFolderType == (int)CEnumerator.FolderType.TASK_DETAILS)
                            lsTemp.Add(moBaton.msLoginName);
                        else if (iFolderType != (int)CEnumerator.FolderType.WBS)
                            lsTemp.Add(iObjectId.ToString());
                    }
                    else if (iViewMode == 2) //UPDATE MODE
                    {
                        lsTemp.Add(sFolderRuleInternal);
                        if (iFolderType == (int)CEnumerator.FolderType.CORRESPONDENCE || iFolderType == (int)CEnumerator.FolderType.TASK_DETAILS)
                            lsTemp.Add(moBaton.msLoginName);
                        else if (iFolderType != (int)CEnumerator.FolderType.WBS)
                            lsTemp.Add("-1");
                    }
                    else if (iViewMode == 1) //READ MODE
                    {
                        lsTemp.Add(sFalseCondition);
                        if (iFolderType == (int)CEnumerator.FolderType.CORRESPONDENCE || iFolderType == (int)CEnumerator.FolderType.TASK_DETAILS)
                            lsTemp.Add(moBaton.msLoginName);
                        else if (iFolderType != (int)CEnumerator.FolderType.WBS)
                            lsTemp.Add(iObjectId.ToString());
                    }
                    else if (iViewMode == 3) //DELETE MODE
                    {
                        lsTemp.Add(sFalseCondition);
                        if (iFolderType == (int)CEnumerator.FolderType.CORRESPONDENCE || iFolderType == (int)CEnumerator.FolderType.TASK_DETAILS)
                            lsTemp.Add(moBaton.msLoginName);
                        else if (iFolderType != (int)CEnumerator.FolderType.WBS)
                            lsTemp.Add("-1");
                    }

                    // A sub-type of 0 or less is the plain folder case. WBS adds an empty entry
                    // before the login name, so its parameter count matches the MY_IN_PROGRESS
                    // branch, where the task-assignment query takes that slot.
                    if (iObjectSubType <= 0)
                    {
                        if (iFolderType == (int)CEnumerator.FolderType.CORRESPONDENCE)
                            lsTemp.Add(oTools.GetLanguageSpecificField("DESCRIPTION"));
                        else if (iFolderType == (int)CEnumerator.FolderType.MESSAGES)
                            lsTemp.Add(moBaton.iUserId.ToString());
                        else if (iFolderType == (int)CEnumerator.FolderType.WBS)
                        {
                            lsTemp.Add("");
                            lsTemp.Add(moBaton.msLoginName);
                        }
                        else
                            lsTemp.Add(moBaton.msLoginName);
                    }
                    else if (iFolderType == (int)CEnumerator.FolderType.WBS && iObjectSubType == (int)CEnumerator.LiveCriteria.MY_IN_PROGRESS)
                    {
                        lsTemp.Add(CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, (int)SQLMgr.UTILITIES.GET_MY_TASK_ASSIGNMENT));
                        lsTemp.Add(moBaton.msLoginName);
                    }
                    else
                    {
                        // Each DOCMGR sub-type adds a fixed pair of template arguments, and
                        // MY_CHECKED_OUT adds a single one. Sub-types not listed add nothing here,
                        // and for DOCMGR the origin condition follows.
                        if (iFolderType == (int)CEnumerator.FolderType.DOCMGR && iObjectSubType == (int)CEnumerator.LiveCriteria.MY_IN_PROGRESS)
                        {
                            lsTemp.Add("4");
                            lsTemp.Add("1");
                        }
                        else if (iFolderType == (int)CEnumerator.FolderType.DOCMGR && iObjectSubType == (int)CEnumerator.LiveCriteria.MY_COMPLETED)
                        {
                            lsTemp.Add("6");
                            lsTemp.Add("2");
                        }
                        else if (iFolderType == (int)CEnumerator.FolderType.DOCMGR && iObjectSubType == (int)CEnumerator.LiveCriteria.MY_PENDING)
                        {
                            lsTemp.Add("1");
                            lsTemp.Add("3");
                        }
                        else if (iFolderType == (int)CEnumerator.FolderType.DOCMGR && iObjectSubType == (int)CEnumerator.LiveCriteria.MY_UNDER_REVIEW)
                        {
                            lsTemp.Add("0");
                            lsTemp.Add("4");
                        }
                        else if (iFolderType == (int)CEnumerator.FolderType.DOCMGR && iObjectSubType == (int)CEnumerator.LiveCriteria.MY_VERIFY)
                        {
                            lsTemp.Add("11");
                            lsTemp.Add("5");
                        }
                        else if (iFolderType == (int)CEnumerator.FolderType.DOCMGR && iObjectSubType == (int)CEnumerator.LiveCriteria.MY_DIRTY)
                        {
                            lsTemp.Add("10");
                            lsTemp.Add("6");
                        }
                        else if (iFolderType == (int)CEnumerator.FolderType.DOCMGR && iObjectSubType == (int)CEnumerator.LiveCriteria.MY_CHECKED_OUT)
                        {
                            lsTemp.Add("7");
                        }

                        if (iFolderType == (int)CEnumerator.FolderType.DOCMGR)
                            lsTemp.Add(sOriginCondition.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                    }
                }

                // The criterion path replaces the template choice below:
                // GetCustomPersonalFolderSQL gets the TOP text, the prepared parameters and the
                // rule, and returns the main query at index 0 and the count query at index 1. Each
                // is taken only if present.
                if (iCriteriaId != (int)CEnumerator.LiveCriteria.UNASSIGNED && GetCustomPersonalFolderSQL(iCriteriaId, sFilter, lsTemp, ref lstRequiredFields, sRuleInternal) == CEnumerator.ReturnCode.SUCCESS)
                {
                    if (lstRequiredFields.Count > 0)
                        sSQL = lstRequiredFields[0];
                    if (lstRequiredFields.Count > 1)
                        sSQLCount = lstRequiredFields[1];
                }

                if (iCriteriaId == (int)CEnumerator.LiveCriteria.UNASSIGNED)
                {
                    // Project security applies only when the user row says it is on.
                    // SHOW_PROJ_INDEPENDENT_DOCS picks between the two security queries. If that
                    // flag is neither TRUE nor FALSE, sProjSecurityQuery stays empty, so
                    // sProjSecurity is empty too.
                    if (iFolderType == (int)CEnumerator.FolderType.DOCMGR)
                    {
                        if (iEnableProjSecurity == (int)CEnumerator.Bool.TRUE)
                        {
                            lsProjSecurity = new List<string>();
                            lsProjSecurity.Add(moBaton.msLoginName);
                            if (iShowProjIndependentDocs == (int)CEnumerator.Bool.TRUE)
                                sProjSecurityQuery = CSQLManager.GetSQL(CEnumerator.Modules.DOC_MGR, (int)SQLMgr.DOC_MGR.GET_PROJ_SECURITY_WITH_INDEPENDENT_DOCS, lsProjSecurity);
                            else if (iShowProjIndependentDocs == (int)CEnumerator.Bool.FALSE)
                                sProjSecurityQuery = CSQLManager.GetSQL(CEnumerator.Modules.DOC_MGR, (int)SQLMgr.DOC_MGR.GET_PROJ_SECURITY, lsProjSecurity);
                            sProjSecurity = sProjSecurityQuery.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*");
                        }
                        else
                            sProjSecurity = "";
                    }

                    if (iFolderType == (int)CEnumerator.FolderType.DOCMGR)
                    {
                        if (iObjectSubType <= 0) //THE FOLDER CYCLE
                        {
                            // The seven entries added here follow the view-mode and sub-type
                            // entries. They are an empty slot, the user's reporting level, the
                            // caller rule, the origin condition, the origin code (empty for
                            // internal users), the country/project restriction and the project
                            // security query.
                            lsTemp.Add(string.Empty);
                            lsTemp.Add(sReportingUsers);
                            lsTemp.Add(sRuleInternal.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                            lsTemp.Add(sOriginCondition.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                            if (iLoginOrigin == (int)CEnumerator.UserOrigin.INTERNAL)
                                lsTemp.Add("");
                            else
                                lsTemp.Add(sOriginCode);

                            lsTemp.Add(sTempSink);
                            lsTemp.Add(sProjSecurity);

                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, (int)SQLMgr.UTILITIES.GET_FOLDER_CYCLE_POPULATE, lsTemp);
                            // When CUSTOM_CHAR_MSTR has fewer than 300 CHAR_ID rows, the FORCESCAN
                            // table hint is removed from the main folder-cycle query. The count
                            // query is built afterwards and keeps its hint.
                            if (oWrenchDataManager.GetRowCount("CUSTOM_CHAR_MSTR", "CHAR_ID", null) < 300)
                                sSQL = sSQL.Replace("WITH (FORCESCAN)", "");
                            lsTemp.RemoveAt(0); //For count query the first field is not required
                            lsTemp[1] = lsTemp[1].Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*");
                            // With the usual twelve-entry layout, after RemoveAt(0) index 5 holds
                            // the reporting level and then the caller rule, so these two removals
                            // drop exactly those. The count template therefore receives neither.
                            // Index 1 is now the folder rule, which gets the quote swap again.
                            lsTemp.RemoveAt(5); lsTemp.RemoveAt(5);// Removing 2 extra field names

                            sSQLCount = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, (int)SQLMgr.UTILITIES.GET_FOLDER_CYCLE_POPULATE_COUNT, lsTemp);
                        }
                        else if (iObjectSubType == (int)CEnumerator.LiveCriteria.MY_IN_PROGRESS || iObjectSubType == (int)CEnumerator.LiveCriteria.MY_COMPLETED || iObjectSubType == (int)CEnumerator.LiveCriteria.MY_PENDING || iObjectSubType == (int)CEnumerator.LiveCriteria.MY_UNDER_REVIEW)
                        {
                            // The four "MY_*" document templates below share one pattern. The user
                            // id and project security are appended, the main query is built, slot
                            // 0 (the select-list text) is dropped, and the count query is built
                            // from what remains.
                            lsTemp.Add(moBaton.iUserId.ToString());
                            lsTemp.Add(sProjSecurity);

                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, (int)SQLMgr.UTILITIES.MY_DOC_IN_PROGRESSS_COMPLETED_POPULATE, lsTemp); //Get the actual query
                            lsTemp.RemoveAt(0);
                            lsTemp[1] = lsTemp[1].Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*");

                            sSQLCount = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, (int)SQLMgr.UTILITIES.MY_DOC_IN_PROGRESSS_COMPLETED_POPULATE_COUNT, lsTemp);//get the count of all query
                        }
                        else if (iObjectSubType == (int)CEnumerator.LiveCriteria.MY_VERIFY || iObjectSubType == (int)CEnumerator.LiveCriteria.MY_DIRTY)
                        {
                            lsTemp.Add(moBaton.iUserId.ToString());
                            lsTemp.Add(sProjSecurity);

                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, (int)SQLMgr.UTILITIES.MY_DOC_VERIFY_DIRTY_POPULATE, lsTemp); //Get the actual query
                            lsTemp.RemoveAt(0);
                            lsTemp[1] = lsTemp[1].Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*");

                            sSQLCount = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, (int)SQLMgr.UTILITIES.MY_DOC_VERIFY_DIRTY_POPULATE_COUNT, lsTemp);//get the count of all query
                        }
                        else if (iObjectSubType == (int)CEnumerator.LiveCriteria.MY_CHECKED_OUT)
                        {
                            lsTemp.Add(moBaton.iUserId.ToString());
                            lsTemp.Add(sProjSecurity);

                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, (int)SQLMgr.UTILITIES.MY_DOC_CHECKED_OUT_POPULATE, lsTemp);
                            lsTemp.RemoveAt(0);
                            lsTemp[1] = lsTemp[1].Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*");

                            sSQLCount = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, (int)SQLMgr.UTILITIES.MY_DOC_CHECKED_OUT_POPULATE_COUNT, lsTemp);
                        }
                        else if (iObjectSubType == (int)CEnumerator.LiveCriteria.MY_DELETED)
                        {
                            // For deleted items, lsTemp is only [description column, condition],
                            // so after RemoveAt(0) the count template receives just the condition.
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, (int)SQLMgr.UTILITIES.MY_DOC_DELETED_POPULATE, lsTemp); //Get the actual query
                            lsTemp.RemoveAt(0);

                            sSQLCount = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, (int)SQLMgr.UTILITIES.MY_DOC_DELETED_POPULATE_COUNT, lsTemp);
                        }
                    }
                    else if (iFolderType == (int)CEnumerator.FolderType.WBS)
                    {
                        // lsTaskTemp keeps a full copy of the parameters before slot 0 is removed.
                        // The second UNION ALL branch built later for view modes 0 and 1 needs the
                        // same parameters, with one slot replaced.
                        lsTemp.Add(sSecurityStringForTransmittal.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, (int)SQLMgr.UTILITIES.GET_WBS_FOLDER_POPULATE, lsTemp);
                        lsTaskTemp = new List<string>(lsTemp);
                        lsTemp.RemoveAt(0);
                        lsTemp[1] = lsTemp[1].Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*");
                        sSQLCount = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, (int)SQLMgr.UTILITIES.GET_WBS_FOLDER_POPULATE_COUNT, lsTemp);
                    }
                    else if (iFolderType == (int)CEnumerator.FolderType.PROJECT)
                    {
                        // The non-document folder types below follow one pattern. The
                        // type-specific template is filled, slot 0 is dropped for the count
                        // template, and the caller rule is appended to both queries. MESSAGES is
                        // the exception: it drops slot 0 before building the main query as well.
                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, (int)SQLMgr.UTILITIES.GET_PROJECT_FOLDER_POPULATE, lsTemp);
                        lsTemp.RemoveAt(0);
                        lsTemp[1] = lsTemp[1].Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*");
                        sSQLCount = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, (int)SQLMgr.UTILITIES.GET_PROJECT_FOLDER_POPULATE_COUNT, lsTemp);
                        sSQL += sRuleInternal;
                        sSQLCount += sRuleInternal;
                    }
                    else if (iFolderType == (int)CEnumerator.FolderType.ARCHIVED)
                    {
                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, (int)SQLMgr.UTILITIES.GET_ARCHIVED_FOLDER_POPULATE, lsTemp);
                        lsTemp.RemoveAt(0);
                        lsTemp[1] = lsTemp[1].Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*");
                        sSQLCount = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, (int)SQLMgr.UTILITIES.GET_ARCHIVED_FOLDER_POPULATE_COUNT, lsTemp);
                        sSQL += sRuleInternal;
                        sSQLCount += sRuleInternal;
                    }
                    else if (iFolderType == (int)CEnumerator.FolderType.MINUTES)
                    {
                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, (int)SQLMgr.UTILITIES.GET_MINUTES_FOLDER_POPULATE, lsTemp);
                        lsTemp.RemoveAt(0);
                        lsTemp[1] = lsTemp[1].Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*");
                        sSQLCount = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, (int)SQLMgr.UTILITIES.GET_MINUTES_FOLDER_POPULATE_COUNT, lsTemp);
                        sSQL += sRuleInternal;
                        sSQLCount += sRuleInternal;
                    }
                    else if (iFolderType == (int)CEnumerator.FolderType.VENDOR)
                    {
                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, (int)SQLMgr.UTILITIES.GET_VENDOR_FOLDER_POPULATE, lsTemp);
                        lsTemp.RemoveAt(0);
                        lsTemp[1] = lsTemp[1].Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*");
                        sSQLCount = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, (int)SQLMgr.UTILITIES.GET_VENDOR_FOLDER_POPULATE_COUNT, lsTemp);
                        sSQL += sRuleInternal;
                        sSQLCount += sRuleInternal;
                    }
                    else if (iFolderType == (int)CEnumerator.FolderType.MATERIAL)
                    {
                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, (int)SQLMgr.UTILITIES.GET_MATERIAL_FOLDER_POPULATE, lsTemp);
                        lsTemp.RemoveAt(0);
                        lsTemp[1] = lsTemp[1].Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*");
                        sSQLCount = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, (int)SQLMgr.UTILITIES.GET_MATERIAL_FOLDER_POPULATE_COUNT, lsTemp);
                        sSQL += sRuleInternal;
                        sSQLCount += sRuleInternal;
                    }
                    else if (iFolderType == (int)CEnumerator.FolderType.MESSAGES)
                    {
                        lsTemp.RemoveAt(0);
                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, (int)SQLMgr.UTILITIES.GET_MESSAGE_FOLDER_POPULATE, lsTemp);
                        lsTemp[1] = lsTemp[1].Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*");
                        sSQLCount = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, (int)SQLMgr.UTILITIES.GET_MESSAGE_FOLDER_POPULATE_COUNT, lsTemp);
                        sSQL += sRuleInternal;
                        sSQLCount += sRuleInternal;
                    }
                    else if (iFolderType == (int)CEnumerator.FolderType.CONTACTS)
                    {
                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, (int)SQLMgr.UTILITIES.GET_CONTACT_FOLDER_POPULATE, lsTemp);
                        lsTemp.RemoveAt(0);
                        lsTemp[1] = lsTemp[1].Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*");
                        sSQLCount = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, (int)SQLMgr.UTILITIES.GET_CONTACT_FOLDER_POPULATE_COUNT, lsTemp);
                        sSQL += sRuleInternal;
                        sSQLCount += sRuleInternal;
                    }
                    else if (iFolderType == (int)CEnumerator.FolderType.CORRESPONDENCE)
                    {
                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, (int)SQLMgr.UTILITIES.GET_CORRESPONDENCE_FOLDER_POPULATE, lsTemp);
                        lsTemp.RemoveAt(0);
                        lsTemp[1] = lsTemp[1].Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*");
                        sSQLCount = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, (int)SQLMgr.UTILITIES.GET_CORRESPONDENCE_FOLDER_POPULATE_COUNT, lsTemp);
                        sSQL += sRuleInternal;
                        sSQLCount += sRuleInternal;
                    }
                    else if (iFolderType == (int)CEnumerator.FolderType.ISSUE_HISTORY)
                    {
                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, (int)SQLMgr.UTILITIES.GET_ISSUE_HISTORY_FOLDER_POPULATE, lsTemp);
                        lsTemp.RemoveAt(0);
                        lsTemp[1] = lsTemp[1].Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*");
                        sSQLCount = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, (int)SQLMgr.UTILITIES.GET_ISSUE_HISTORY_FOLDER_POPULATE_COUNT, lsTemp);
                        sSQL += sRuleInternal;
                        sSQLCount += sRuleInternal;
                    }
                    else if (iFolderType == (int)CEnumerator.FolderType.TASK_DETAILS)
                    {
                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, (int)SQLMgr.UTILITIES.GET_TASK_DETAILS_FOLDER_POPULATE, lsTemp);
                        lsTemp.RemoveAt(0);
                        lsTemp[1] = lsTemp[1].Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*");
                        sSQLCount = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, (int)SQLMgr.UTILITIES.GET_TASK_DETAILS_FOLDER_POPULATE_COUNT, lsTemp);
                        sSQL += sRuleInternal;
                        sSQLCount += sRuleInternal;
                    }
                    else if (iFolderType == (int)CEnumerator.FolderType.BAU_OFF_PARA)
                    {
                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, (int)SQLMgr.UTILITIES.GET_BAU_OFF_PARA_FOLDER_POPULATE, lsTemp);
                        lsTemp.RemoveAt(0);
                        lsTemp[1] = lsTemp[1].Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*");
                        sSQLCount = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, (int)SQLMgr.UTILITIES.GET_BAU_OFF_PARA_FOLDER_POPULATE_COUNT, lsTemp);
                        sSQL += sRuleInternal;
                        sSQLCount += sRuleInternal;
                    }
                    else if (iFolderType == (int)CEnumerator.FolderType.TRANSMITTAL_HISTORY)
                    {
                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, (int)SQLMgr.UTILITIES.GET_TRANSMITTAL_HISTORY_FOLDER_POPULATE, lsTemp);
                        lsTemp.RemoveAt(0);
                        lsTemp[1] = lsTemp[1].Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*");
                        sSQLCount = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, (int)SQLMgr.UTILITIES.GET_TRANSMITTAL_HISTORY_FOLDER_POPULATE_COUNT, lsTemp);
                        sSQL += sRuleInternal;
                        sSQLCount += sRuleInternal;
                    }
                    else if (iFolderType != (int)CEnumerator.FolderType.WBS && iFolderType == (int)CEnumerator.FolderType.TRANSMITTAL)
                    {
                        // If the access query cannot be obtained, the call returns an empty
                        // response with no message added here.
                        if (oUtility.GetTransmittalAccessQuery((int)CEnumerator.Objects.DOCMGR, ref sTransmittalAccess) == CEnumerator.ReturnCode.FAILURE)
                            return oDataResponse;

                        // Slot 3, which holds the folder id or "-1" from the view-mode step, is
                        // overwritten by the transmittal access query. The same query is also
                        // appended as the last parameter.
                        lsTemp[3] = lsTemp[3].Replace(lsTemp[3], sTransmittalAccess);
                        lsTemp.Add(sTransmittalAccess);
                        lsTaskTemp = new List<string>(lsTemp);
                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, (int)SQLMgr.UTILITIES.GET_TRANSMITTAL_FOLDER_POPULATE, lsTemp);
                        int iCharCount = oWrenchDataManager.GetRowCount("CUSTOM_CHAR_MSTR", "CHAR_ID", null);
                        if (iCharCount < 300)
                            sSQL = sSQL.Replace("WITH (FORCESCAN)", "");
                        lsTemp.RemoveAt(0);
                        lsTemp[1] = lsTemp[1].Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*");
                        sSQLCount = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, (int)SQLMgr.UTILITIES.GET_TRANSMITTAL_FOLDER_POPULATE_COUNT, lsTemp);
                        if (iCharCount < 300)
                            sSQLCount = sSQLCount.Replace("WITH (FORCESCAN)", "");
                    }
                }

                // A non-empty rule starts with " AND ", so it is appended as one more condition at
                // the end of the built queries. When it is empty, both queries are unchanged.
                sSQL += sRuleInternal;
                sSQLCount += sRuleInternal;

                if (iFolderType == (int)CEnumerator.FolderType.WBS)
                {
                    if (iCriteriaId == (int)CEnumerator.LiveCriteria.UNASSIGNED)
                    {
                        if (iViewMode == 0 || iViewMode == 1)
                        {
                            lstFields = new List<string>();
                            lstFields.Add("WD.TASK_ID");
                            sRequiredFields = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, (int)SQLMgr.UTILITIES.GET_DOC_REFERENCE_UNION_QUERY, lstFields);
                            // In the copied parameters, index 2 is the folder-rule slot (slot 0 is
                            // the select text and slot 1 the folder id). Putting the
                            // document-reference query there makes the second branch select the
                            // tasks found by that query instead of those matching the folder rule.
                            lsTaskTemp[2] = sRequiredFields.ToString();
                            sAppend = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, (int)SQLMgr.UTILITIES.GET_WBS_FOLDER_POPULATE, lsTaskTemp);
                            sAppend += sRuleInternal;

                            sSQL = sSQL + "UNION ALL \r\n                                                    " + sAppend;
                            lsTaskTemp.RemoveAt(0);
                            sAppend = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, (int)SQLMgr.UTILITIES.GET_WBS_FOLDER_POPULATE_COUNT, lsTaskTemp);
                            sAppend += sRuleInternal;
                            sSQLCount = sSQLCount + "UNION ALL \r\n                                                    " + sAppend;
                        }
                    }

                    // With project security on, both queries are wrapped whole in the
                    // GET_FILTER_ORDER_ID template for the login user. The MY_DEL_AUTH and
                    // MY_TASK_TRANSMITTALS criteria skip the wrapping.
                    if (iEnableProjSecurity == (int)CEnumerator.Bool.TRUE && iCriteriaId != (int)CEnumerator.LiveCriteria.MY_DEL_AUTH &&
                        iCriteriaId != (int)CEnumerator.LiveCriteria.MY_TASK_TRANSMITTALS)
                    {
                        lsTemp = new List<string>();
                        lsTemp.Add(sSQL.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                        lsTemp.Add(moBaton.msLoginName);
                        lsTempCount = new List<string>();
                        lsTempCount.Add(sSQLCount.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                        lsTempCount.Add(moBaton.msLoginName);
                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.DOC_MGR, (int)SQLMgr.DOC_MGR.GET_FILTER_ORDER_ID, lsTemp);
                        sSQLCount = CSQLManager.GetSQL(CEnumerator.Modules.DOC_MGR, (int)SQLMgr.DOC_MGR.GET_FILTER_ORDER_ID, lsTempCount);
                    }
                }

                #region ORDER BY condition
                // Defaults apply only when the caller gave no sort. sDefaultSortField records the
                // bare column so it can be added to a restricted field list. Paging changes the
                // DOCMGR default. For example, a DOCMGR folder cycle sorts by LAST_EDITED_ON with
                // paging and by CREATED_ON without it.
                if (iFolderType == (int)CEnumerator.FolderType.DOCMGR)
                {
                    if (iObjectSubType <= 0)
                    {
                        if (iCriteriaId == (int)CEnumerator.LiveCriteria.MY_TRANSMITTALS && sOrderByFields.Length == 0)
                        {
                            sOrderByFields = " SEND_ON DESC";
                            sDefaultSortField = "SEND_ON";
                        }
                        if (iCriteriaId != (int)CEnumerator.LiveCriteria.MY_TRANSMITTALS && iPageSize > 0 && sOrderByFields.Length == 0)
                        {
                            sOrderByFields = " LAST_EDITED_ON DESC";
                            sDefaultSortField = "LAST_EDITED_ON";
                        }
                        if (iCriteriaId != (int)CEnumerator.LiveCriteria.MY_TRANSMITTALS && iPageSize <= 0 && sOrderByFields.Length == 0)
                        {
                            sOrderByFields = " CREATED_ON DESC";
                            sDefaultSortField = "CREATED_ON";
                        }
                    }
                    else if (iObjectSubType == (int)CEnumerator.LiveCriteria.MY_DELETED)
                    {
                        if (sOrderByFields.Length == 0)
                        {
                            sOrderByFields = " DELETED_ON DESC";
                            sDefaultSortField = "DELETED_ON";
                        }
                    }
                    else if (sOrderByFields.Length == 0)
                    {
                        sOrderByFields = " CREATED_ON DESC";
                        sDefaultSortField = "CREATED_ON";
                    }
                }
                else if (iFolderType == (int)CEnumerator.FolderType.WBS)
                {
                    if (iCriteriaId == (int)CEnumerator.LiveCriteria.MY_TASK_TRANSMITTALS && sOrderByFields.Length == 0)
                    {
                        sOrderByFields = " SEND_ON DESC";
                        sDefaultSortField = "SEND_ON";
                    }
                    else if (sOrderByFields.Length == 0)
                    {
                        sOrderByFields = " LAST_EDITED_ON DESC";
                        sDefaultSortField = "LAST_EDITED_ON";
                    }
                }
                else if (iFolderType == (int)CEnumerator.FolderType.TRANSMITTAL || iFolderType == (int)CEnumerator.FolderType.TRANSMITTAL_HISTORY)
                {
                    if (iPageSize > 0 && sOrderByFields.Length == 0)
                    {
                        sOrderByFields = " LAST_EDITED_ON DESC";
                        sDefaultSortField = "LAST_EDITED_ON";
                    }
                    else if (sOrderByFields.Length == 0)
                    {
                        sOrderByFields = " ITEM_ID DESC";
                        sDefaultSortField = "ITEM_ID";
                    }
                }
                else if (iFolderType == (int)CEnumerator.FolderType.CORRESPONDENCE || iFolderType == (int)CEnumerator.FolderType.TASK_DETAILS || iFolderType == (int)CEnumerator.FolderType.BAU_OFF_PARA)
                {
                    if (iPageSize > 0 && sOrderByFields.Length == 0)
                    {
                        sOrderByFields = " CREATED_ON DESC";
                        sDefaultSortField = "CREATED_ON";
                    }
                    else if (sOrderByFields.Length == 0)
                    {
                        sOrderByFields = " ITEM_ID DESC";
                        sDefaultSortField = "ITEM_ID";
                    }
                }
                else if (iFolderType == (int)CEnumerator.FolderType.ISSUE_HISTORY)
                {
                    if (iPageSize > 0 && sOrderByFields.Length == 0)
                    {
                        sOrderByFields = " DATE_SENT DESC";
                        sDefaultSortField = "DATE_SENT";
                    }
                    else if (sOrderByFields.Length == 0)
                    {
                        sOrderByFields = " ITEM_ID DESC";
                        sDefaultSortField = "ITEM_ID";
                    }
                }
                else if (sOrderByFields.Length == 0)
                {
                    sOrderByFields = " ITEM_ID DESC";
                    sDefaultSortField = "ITEM_ID";
                }

                // When the caller sorted, sDefaultSortField is empty and Contains("") is true, so
                // nothing is added. Otherwise the default sort column and ITEM_ID are appended
                // when absent, so the filtered select still has the columns that ROW_NUMBER orders
                // by. Matching is by substring, so a field named CREATED_ON_X counts as containing
                // CREATED_ON.
                if (sListOfFields.Length > 0 && !sListOfFields.Contains(sDefaultSortField))
                {
                    if (sOtherFields.Length > 0)
                    {
                        sOtherFields += "," + sDefaultSortField;
                        if (!sOtherFields.Contains("ITEM_ID"))
                            sOtherFields += ",ITEM_ID";
                    }
                    sListOfFields += "," + sDefaultSortField;
                    if (!sListOfFields.Contains("ITEM_ID"))
                        sListOfFields += ",ITEM_ID";
                    if (iFolderType == (int)CEnumerator.FolderType.WBS)
                        sListOfFields = oWorkBreakdownStructure.GetTaskDelayFields(sListOfFields);
                }
                #endregion ORDER BY

                #region GROUP BY
                if (lstGroupByFields != null && lstGroupByFields.Count > 0)
                {
                    sGroup = String.Join(",", lstGroupByFields);
                    if (sListOfFields.Length > 0)
                    {
                        // Example: grouping by DEPT gives "SELECT DEPT ,COUNT(ITEM_ID) AS
                        // GROUPED_COUNT FROM (…)G GROUP BY DEPT", with the distinct,
                        // field-filtered query inside. ITEM_ID is counted, so the inner query must
                        // expose it, which the field-list step above makes sure of.
                        sSQLGroup = "SELECT  " + sGroup + " ," + "COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sListOfFields), 0, "") + ")G GROUP BY " + sGroup;
                    }
                    else
                    {
                        sSQLGroup = "SELECT " + sGroup + " ," + "COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ")G GROUP BY " + sGroup;
                    }
                }
                #endregion

                sFieldName = String.Empty;

                // Transmittal criteria break ROW_NUMBER ties by OBJECT_ID, and everything else by
                // ITEM_ID. Only the paths with a field list use this choice, and the path without
                // one always uses ITEM_ID.
                if (iCriteriaId == (int)CEnumerator.LiveCriteria.MY_TRANSMITTALS || iCriteriaId == (int)CEnumerator.LiveCriteria.MY_TASK_TRANSMITTALS)
                    sFieldName = "OBJECT_ID";
                else
                    sFieldName = "ITEM_ID";

                #region PAGINATION
                if (iPageSize > 0)
                {
                    if (sListOfFields.Length > 0)
                    {
                        if (sCharFields.Length > 0)
                        {
                            sListOfFields = sOtherFields;
                            // The distinct, field-filtered rows are first stored in the user's
                            // temp table. A ROW_NUMBER page is then taken from that table joined
                            // to the characteristic details. sListOfFields is reduced to the plain
                            // fields because the characteristic columns come from the join.
                            // bIsCountOnlyRows switches the count to the temp table, which is
                            // dropped afterwards.
                            lsTempSink.Add(sDropTempTable + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sListOfFields), 0, " INTO [#TEMP_" + iObjectId + "_" + moBaton.iUserId + "]") + ";"
                                + CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + " ," + sFieldName + ") AS ROWNUM,* FROM (" + "SELECT " + sTempSelect + " FROM " + sTempJoin + ") ROW_NUM", iTop, iPageSize), sOrderByFields));
                            bIsCountOnlyRows = true;
                        }
                        else
                        {
                            lsTempSink.Add(sDropTempTable + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sListOfFields), 0, " INTO [#TEMP_" + iObjectId + "_" + moBaton.iUserId + "]") + ";"
                                + CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + " ," + sFieldName + ") AS ROWNUM,* FROM (" + "SELECT * FROM [#TEMP_" + iObjectId + "_" + moBaton.iUserId + "]" + ") ROW_NUM", iTop, iPageSize), sOrderByFields));
                            bIsCountOnlyRows = true;
                        }
                    }
                    else
                    {
                        // Without a field list, the whole distinct query is numbered by the sort
                        // plus ITEM_ID and cut to the page, so no temp table is involved.
                        lsTempSink.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + " ,ITEM_ID) AS ROWNUM,* FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ") ROW_NUM", iTop, iPageSize), sOrderByFields));
                    }
                }
                else if (sListOfFields.Length > 0)
                {
                    // Without paging, the query is made distinct, limited by iTop when positive
                    // and ordered by sort, and no temp table is used.
                    lsTempSink.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sListOfFields), iTop, ""), sOrderByFields));
                }
                else
                    lsTempSink.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQL, iTop, ""), sOrderByFields));

                // The count query is always the second entry in lsTempSink. When rows went to a
                // temp table, it counts that table and then drops it. Otherwise it reuses
                // sSQLCount with its select list replaced by COUNT(1) TOTAL_COUNT.
                if (bReturnCount && lsTempSink.Count > 0)
                {
                    if (bIsCountOnlyRows)
                        lsTempSink.Add("SELECT COUNT(1) TOTAL_COUNT FROM [#TEMP_" + iObjectId + "_" + moBaton.iUserId + "]" + ";IF OBJECT_ID ('TEMPDB..[#TEMP_" + iObjectId + "_" + moBaton.iUserId + "]') IS NOT NULL DROP TABLE [#TEMP_" + iObjectId + "_" + moBaton.iUserId + "]");
                    else
                        lsTempSink.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sSQLCount, -1, ""), "COUNT(1) TOTAL_COUNT"));
                }
                #endregion

                #region substitute tag code
                if (lsTempSink.Count > 0)
                {
                    // Every query gets the day tag replaced by the user name for ARCHIVED folders
                    // and by the login name for all other folders. The week tag is replaced by the
                    // current date.
                    for (int iIndex = 0; iIndex <= lsTempSink.Count - 1; iIndex++)
                    {
                        if (iFolderType == (int)CEnumerator.FolderType.ARCHIVED)
                            lsTempSink[iIndex] = lsTempSink[iIndex].Replace(sTag, moBaton.sUserName);
                        else
                            lsTempSink[iIndex] = lsTempSink[iIndex].Replace(sTag, moBaton.msLoginName);

                        lsTempSink[iIndex] = lsTempSink[iIndex].Replace(sTag2, sCurrentDate);
                    }
                    if (lstGroupByFields != null && lstGroupByFields.Count > 0 && sSQLGroup.Length > 0)
                    {
                        // The grouped query takes the count query's place as the second entry.
                        // With GET_COUNT off there is no count entry to remove, so it is simply
                        // appended second.
                        if (bReturnCount)
                            lsTempSink.RemoveAt(lsTempSink.Count - 1);
                        if (iFolderType == (int)CEnumerator.FolderType.ARCHIVED)
                            sSQLGroup = sSQLGroup.Replace(sTag, moBaton.sUserName);
                        else
                            sSQLGroup = sSQLGroup.Replace(sTag, moBaton.msLoginName);
                        sSQLGroup = sSQLGroup.Replace(sTag2, sCurrentDate);
                        lsTempSink.Add(sSQLGroup);
                    }
                    if (bIsReturnTypeDataSet == false)
                    {
                        try
                        {
                            oDataResponse = new DataResponse();
                            odicSQLList = new Dictionary<string, string>();
                            // Only the first two queries are keyed: the rows go under PF_DETAILS
                            // and the count or grouped query under PF_COUNT. This path calls
                            // GetData without the dirty-read flag.
                            odicSQLList.Add("PF_DETAILS", lsTempSink[0]);

                            if (lsTempSink.Count > 1)
                                odicSQLList.Add("PF_COUNT", lsTempSink[1]);

                            oDataResponse = oWrenchDataManager.GetData(odicSQLList);

                            //#19997 START : Here Adding Total 
                            if (oDataResponse.DataList != null && oDataResponse.DataList.Count > 0 && oDataResponse.DataList.ContainsKey("PF_COUNT"))
                            {
                                int iTotal = 0;

                                var odrList = oDataResponse.DataList["PF_COUNT"]; //.. DataList[key] - key is SQL reference ID

                                // When grouping, PF_COUNT holds grouped rows, and their
                                // GROUPED_COUNT values are summed. For example, groups counting 3
                                // and 5 give 8. The total goes into a one-row table that is
                                // converted and added under PF_TOTAL_GROUPED_COUNT.
                                if (lstGroupByFields != null && lstGroupByFields.Count > 0 && sSQLGroup.Length > 0) //Query to get the sum is available only when the group by is enabled
                                {
                                    for (int iOuterCount = 0; iOuterCount < odrList.Count(); iOuterCount++)
                                    {
                                        for (int iInnerCount = 0; iInnerCount < odrList[iOuterCount].Count(); iInnerCount++)
                                        {
                                            if (odrList[iOuterCount][iInnerCount].FieldName == "GROUPED_COUNT")
                                            {
                                                iTotal += (int)odrList[iOuterCount][iInnerCount].Value;
                                            }
                                        }
                                    }

                                    DataTable TotalGroupedCountTable = new DataTable("PF_TOTAL_GROUPED_COUNT");
                                    DataColumn column = new DataColumn("TOTAL_GROUPED_COUNT", typeof(System.Int32));
                                    TotalGroupedCountTable.Columns.Add(column);
                                    DataRow row = TotalGroupedCountTable.NewRow();
                                    row["TOTAL_GROUPED_COUNT"] = iTotal;
                                    TotalGroupedCountTable.Rows.Add(row);

                                    DataSet odsTotalGroupedCount = new DataSet();
                                    odsTotalGroupedCount.Tables.Add(TotalGroupedCountTable);

                                    DataResponse ordTemp = new DataResponse();
                                    ordTemp = oUtility.ConvertDataSetToDataResponse(odsTotalGroupedCount);

                                    oDataResponse.DataList.Add("PF_TOTAL_GROUPED_COUNT", ordTemp.DataList["PF_TOTAL_GROUPED_COUNT"]);

                                    // The response is rebuilt so its keys come in the order
                                    // details, grouped total, grouped rows. Any other keys in the
                                    // first response are dropped.
                                    oDataResponse = new DataResponse()
                                    {
                                        DataList = {
                                               {"PF_DETAILS",oDataResponse.DataList["PF_DETAILS"]},
                                               {"PF_TOTAL_GROUPED_COUNT",ordTemp.DataList["PF_TOTAL_GROUPED_COUNT"]},
                                               {"PF_COUNT",oDataResponse.DataList["PF_COUNT"]}
                                               }
                                    };
                                }
                            }
                            //#19997 END
                        }
                        catch (Exception Ex)
                        {
                            // Fallback after a failed query when the caller supplied rules, fields
                            // or sort. In the first query, the rule is replaced by " AND 1 = 0 ",
                            // the caller's ORDER BY by ITEM_ID, and the field list by "*". The
                            // rerun therefore returns only the column layout. It returns with
                            // message 63 when empty, 57 otherwise, or 77 if the rerun also fails.
                            if (sRuleInternal.Length > 0 || sListOfFields.Length > 0 || sOrderByField.Length > 0)
                            {
                                if (!Ex.Message.Contains("Database connection failed."))
                                {
                                    sSQL = lsTempSink[0];
                                    if (sRuleInternal.Length > 0)
                                        sSQL = sSQL.Replace(sRuleInternal, " AND 1 = 0 ");
                                    if (sOrderByField.Length > 0)
                                    {
                                        string Order = "ORDER BY " + sOrderByField;
                                        sSQL = sSQL.Replace(Order, " ORDER BY ITEM_ID");
                                    }
                                    if (sListOfFields.Length > 0)
                                        sSQL = sSQL.Replace(sListOfFields, " * ");
                                    odicSQLList = new Dictionary<string, string>();
                                    odicSQLList.Add("PF_DETAILS", sSQL);
                                    try
                                    {
                                        oDataResponse = oWrenchDataManager.GetData(odicSQLList);
                                        if (oDataResponse == null || oDataResponse.DataList.Count == 0)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 63, null, (int)CEnumerator.MessageType.ERROR), "", -1, -1, "");
                                            return oDataResponse;
                                        }
                                        else
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 57, null, (int)CEnumerator.MessageType.ERROR), "", -1, -1, "");
                                            return oDataResponse;
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 77, null, (int)CEnumerator.MessageType.ERROR), "", -1, -1, "");
                                        return oDataResponse;
                                    }
                                }
                            }

                            // A connection failure is rethrown as a new Exception. It lands in the
                            // outer catch and is recorded as message 1 with its text, while any
                            // other failure is recorded as message 77.
                            if (!Ex.Message.Contains("Database connection failed."))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 77, null, (int)CEnumerator.MessageType.ERROR), "", -1, -1, "");
                                return oDataResponse;
                            }
                            else
                            {
                                throw new Exception(Ex.Message);
                            }
                        }
                    }
                    else
                    {
                        try
                        {
                            // The DataSet path runs every query in lsTempSink as one batch, with
                            // the caller's dirty-read choice. The result tables follow the
                            // lsTempSink order.
                            odsPF = oWrenchDataManager.GetData(lsTempSink, bAllowDirtyReads);
                            if (odsPF == null || odsPF.Tables.Count == 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 63, null, (int)CEnumerator.MessageType.ERROR), "", -1, -1, "");
                                return odsPF;
                            }

                            //#19997 START : Total for group will be generated on 0th DataTable
                            if (lstGroupByFields != null && lstGroupByFields.Count > 0 && sSQLGroup.Length > 0) //Query to get the sum is available only when the group by is enabled
                            {
                                DataTable TotalGroupedCountTable = new DataTable();
                                DataColumn column = new DataColumn("TOTAL_COUNT", typeof(System.Int32));
                                TotalGroupedCountTable.Columns.Add(column);

                                // Table 1 holds the grouped rows when grouping is on. Null
                                // GROUPED_COUNT values are skipped, and an empty list leaves the
                                // total at 0.
                                var Temp2Value = odsPF.Tables[1].AsEnumerable()
                                                     .Where(row => row.Field<Int32?>("GROUPED_COUNT") != null)
                                                     .Select(row => row.Field<Int32>("GROUPED_COUNT")).ToList();

                                int iTotal = 0;

                                if (Temp2Value != null)
                                {
                                    if (Temp2Value.Any())
                                    {
                                        iTotal = Temp2Value.Sum(x => x);
                                    }
                                }

                                DataRow row = TotalGroupedCountTable.NewRow();
                                row["TOTAL_COUNT"] = iTotal;
                                TotalGroupedCountTable.Rows.Add(row);

                                // The result is rebuilt as rows, then the one-row TOTAL_COUNT
                                // table, then the grouped rows. Copy() is needed because a
                                // DataTable cannot belong to two DataSets at once.
                                odsPF = new DataSet { Tables = { odsPF.Tables[0].Copy(), TotalGroupedCountTable, odsPF.Tables[1].Copy() } };
                            }
                            //#19997 END
                        }
                        catch (Exception Ex)
                        {
                            // Same fallback as in the DataResponse path, but run through GetData
                            // with the dirty-read flag, returning a DataSet.
                            if (sRuleInternal.Length > 0 || sListOfFields.Length > 0 || sOrderByField.Length > 0)
                            {
                                if (!Ex.Message.Contains("Database connection failed."))
                                {
                                    sSQL = lsTempSink[0];
                                    if (sRuleInternal.Length > 0)
                                        sSQL = sSQL.Replace(sRuleInternal, " AND 1 = 0 ");

                                    if (sOrderByField.Length > 0)
                                    {
                                        string Order = "ORDER BY " + sOrderByField;

                                        sSQL = sSQL.Replace(Order, " ORDER BY ITEM_ID");
                                    }

                                    if (sListOfFields.Length > 0)
                                        sSQL = sSQL.Replace(sListOfFields, " * ");

                                    try
                                    {
                                        odsPF = oWrenchDataManager.GetData(sSQL, bAllowDirtyReads);

                                        if (odsPF == null || odsPF.Tables.Count == 0)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 63, null, (int)CEnumerator.MessageType.ERROR), "", -1, -1, "");
                                            return odsPF;
                                        }
                                        else
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 57, null, (int)CEnumerator.MessageType.ERROR), "", -1, -1, "");
                                            return odsPF;
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 77, null, (int)CEnumerator.MessageType.ERROR), "", -1, -1, "");
                                        return odsPF;
                                    }
                                }
                            }

                            if (!Ex.Message.Contains("Database connection failed."))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 77, null, (int)CEnumerator.MessageType.ERROR), "", -1, -1, "");
                                return odsPF;
                            }
                            else
                                throw new Exception(Ex.Message);
                        }
                    }
                }
                #endregion

                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception oException)
            {
                // Any exception not handled above, including the argument check, failed setting
                // reads and rethrown connection failures, is recorded as message 1 with its text,
                // and ProcessStatus stays -1.
                lsMessage = new List<string>();
                lsMessage.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 1, lsMessage, (int)CEnumerator.MessageType.ERROR), "", -1, -1, "");
            }
            finally
            {
                // The EXIT diagnosis runs on every path, including the early returns inside the
                // try block.
                oWrenchDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EXIT);

                oWrenchDiagnostics = null;
                odsPFDetails = null;
                odsFolderSettings = null;
                oWrenchDataManager = null;
                lsMessage = null;
                lsTempSink = null;
                lsTemp = null;
                lstRequiredFields = null;
                lsTempCount = null;
                odsTemp = null;
                oTools = null;
                oUtility = null;
                oWorkBreakdownStructure = null;
            }
            // Returns whichever result matches the requested type. After the outer catch, this is
            // the default empty DataResponse or the DataSet built so far, which may be null.
            if (bIsReturnTypeDataSet == false)
            {
                return oDataResponse;
            }
            else
            {
                return odsPF;
            }
        }
        #endregion PERSONAL FOLDER DETAILS
        #endregion GET
    }
}
