/*
 * Builds and runs a search query for one kind of searchable object (document, order, transmittal,
 * submittal, task, task list, package, meeting, minutes, file, RFI, project, risk register, risk,
 * or the object type with value -2), using a DataSet of named input tables, and returns the result
 * rows, a count, or both. The query is built from five string pieces: selected fields, extra
 * fields, joins, WHERE and ORDER BY. They are filled in fixed phases: base key and predicate,
 * criteria joins and filters, custom fields, display fields, the caller's extra condition, the
 * origin-wise document restriction, and sort order. Local boolean flags are shared across the
 * phases so that a join or extra column is not added a second time when the same field appears in
 * several inputs. MakeQueryCreation then assembles the main and count SQL, and the ones the result
 * mode asks for are sent to CDBManager.GetData in a single call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CSearch
    {
        /// <summary>
        /// Returns Success only when the try block reaches its last step. Each guarded early exit
        /// returns Failure, and some of them first add an error message to moBaton.Messages.
        /// oDsSearchResults is replaced only when at least one query is chosen. Most steps index
        /// the input tables by name, and DataTableCollection returns null for a name it does not
        /// hold. A missing table therefore surfaces as an exception, which the catch turns into
        /// Search message 1.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode Search(DataSet oDsInput, Wrench_Shared.CEnumerator.Search.SearchableObject eObjectType, ref DataSet oDsSearchResults, string sAdditionalFilterCondition, Wrench_Shared.CEnumerator.Search.SearchResultMode eSearchResultMode, Wrench_Shared.CEnumerator.Search.SearchType eSearchType, bool bAllowDirtyReads = false)
        {
            // Starts as Failure so that every early return and the exception path report Failure.
            // It becomes Success only as the final statement of the try.
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Failure;
            // Start and End diagnosis calls are paired. The End call sits in finally, so it also
            // runs after early returns and after exceptions.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // Starts as the requested type. A direct document search is switched to Association
            // when any criteria or filter field belongs to the association or attachment field
            // set. That value then chooses default column list 37 over 38, DOC_ID_ASSO over
            // IDOC_ID as the default sort, and the form passed to MakeQueryCreation.
            Wrench_Shared.CEnumerator.Search.SearchType eEffectiveSearchType = eSearchType;
            // The database and tool helpers are created only after the input has passed
            // validation, so they stay null on the earliest exits. finally clears them.
            CDBManager oCDBManager = null;
            CUtility oUtility = new CUtility(ref moBaton);
            CTools oTools = null;
            DataSet dsUserDetails = null;
            // These feed MakeQueryCreation. sSelectFields starts with '<key> AS ITEM_ID'.
            // sExtraFields starts with a leading comma and a placeholder column, and grows with '
            // , '-separated expressions. sJoins collects join clauses separated by spaces. sWhere
            // starts with WHERE and grows with ' AND ' terms. sOrderBy is a comma-separated list
            // of sort fields.
            string sSelectFields = string.Empty;
            string sJoins = string.Empty;
            string sWhere = string.Empty;
            string sOrderBy = string.Empty;
            string sSortDirection = string.Empty;
            string sContentFilter = string.Empty;
            // Used as scratch space for each text fetched from CSQLManager. It finally receives
            // the main query from MakeQueryCreation.
            string sSql = string.Empty;
            string sExtraFields = string.Empty;
            // Receives the count query from MakeQueryCreation. It is sent alone in Count mode and
            // second in ResultsAndCount mode.
            string sCountSql = string.Empty;
            string sKeyword = string.Empty;
            string sOriginCode = string.Empty;
            List<string> oQueries = null;
            List<string> oPersonalFolderJoins = null;
            List<string> oParams = null;
            List<string> oMsgParams = null;
            // Both stay -1 until read from INPUT_MAIN. int.TryParse writes 0 when the text is not
            // a number, so after parsing an unreadable value shows up as 0, not -1.
            int iPageNumber = -1;
            int iRowCount = -1;
            int iSortOrder = 0;
            // iRestrictOriginWise is read from CONFIG_DOC for document searches, and only the
            // value 1 enables the origin join. iOriginType comes from the login's origin letter
            // and stays -1 for a letter that has no mapping.
            int iRestrictOriginWise = -1;
            int iOriginType = -1;
            DataSet oDsCriteria = null;
            DataTable oDtCriteria = null;
            DataRow[] oRows = null;
            DataSet oDsCustFields = null;
            DataSet oDsLovCriteria = null;
            // Each flag records that a particular join or extra column is already present, so
            // later phases (criteria, filter fields, extra condition) skip it. bStageJoined is set
            // by several different triggers that all add the same stage join 28 and columns 29.
            // Setting it once keeps that join single even when STAGE_NAME, STAGE_STATUS and
            // CURRENT_STAGE all occur.
            bool bPersonalFolderJoined = false;
            bool bGroupJoined = false;
            bool bGroupCodeAdded = false;
            bool bGroupDescAdded = false;
            bool bStageJoined = false;
            bool bTaskStageJoined = false;
            bool bStageResourcesAdded = false;
            bool bCurrentStageAdded = false;
            bool bTaskCurrentStageAdded = false;
            bool bAreaCodeAdded = false;
            bool bLatestTransJoined = false;
            bool bAreaJoined = false;
            bool bTransmittalJoined = false;
            bool bTeamJoined = false;
            bool bCorrespondenceJoined = false;
            bool bOrderTypeJoined = false;
            // GetUserOrigin fills these for the current login. Only the type and code are read
            // later, and only to build the parameter of SQL 69.
            string sUserOriginCode = string.Empty;
            string sUserOriginName = string.Empty;
            int iUserOriginType = -1;
            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Start);
                bAllowDirtyReads = true;
                // A null input, or one without tables, fails at once with Search message 2 before
                // any helper or query is created.
                if (oDsInput == null || oDsInput.Tables.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Search, 2, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failure, null);
                    return eReturnCode;
                }
                // ValidateSearch judges the input against the object and search type. On Failure
                // this method adds no message of its own and returns Failure.
                if (ValidateSearch(oDsInput, eObjectType, eSearchType) == Wrench_Shared.CEnumerator.ReturnCode.Failure)
                {
                    return eReturnCode;
                }
                oCDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                // Fills the login's origin type, name and code from moBaton.msLoginName. These are
                // used below when a stage-resources field is requested.
                oUtility.GetUserOrigin(moBaton.msLoginName, ref iUserOriginType, ref sUserOriginName, ref sUserOriginCode);

                // First phase: each object and search type combination picks its ITEM_ID key
                // column, a base WHERE and a placeholder extra column. A combination with no
                // branch leaves all three empty, and later phases then append to empty strings.
                if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Document && eSearchType == Wrench_Shared.CEnumerator.Search.SearchType.Direct)
                {
                    // Association or attachment fields in the criteria, or failing that in the
                    // filter fields, turn a direct document search into an Association search.
                    // Both branches set the same value, so the else only avoids a second Select
                    // when the first already matched.
                    if (oDsInput.Tables["INPUT_CRITERIA_DETAILS"].Rows.Count > 0
                        && oDsInput.Tables["INPUT_CRITERIA_DETAILS"].Select("FIELD_NAME = 'ASSOCIATION_TYPE' OR FIELD_NAME = 'ASSOC_PURPOSE' OR FIELD_NAME = 'ORIGINAL_F_NAME_ATTACH' OR FIELD_NAME = 'CREATED_BY_ATTACH' OR FIELD_NAME = 'CREATED_ON_ATTACH' OR FIELD_NAME = 'LAST_EDITED_BY_ATTACH' OR FIELD_NAME = 'LAST_EDITED_ON_ATTACH'").Length != 0)
                    {
                        eEffectiveSearchType = Wrench_Shared.CEnumerator.Search.SearchType.Association;
                    }
                    else if (oDsInput.Tables["INPUT_FILTER_FIELDS"].Rows.Count > 0
                        && oDsInput.Tables["INPUT_FILTER_FIELDS"].Select("FIELD_NAME = 'ASSOCIATION_TYPE' OR FIELD_NAME = 'ASSOC_PURPOSE' OR FIELD_NAME = 'ORIGINAL_F_NAME_ATTACH' OR FIELD_NAME = 'CREATED_BY_ATTACH' OR FIELD_NAME = 'CREATED_ON_ATTACH' OR FIELD_NAME = 'LAST_EDITED_BY_ATTACH' OR FIELD_NAME = 'LAST_EDITED_ON_ATTACH'").Length != 0)
                    {
                        eEffectiveSearchType = Wrench_Shared.CEnumerator.Search.SearchType.Association;
                    }
                    sSelectFields = "IDOC_ID AS ITEM_ID";
                    // The base document filter excludes IDOC_ID -1, dependent rows, and rows whose
                    // confidential flag equals the Confidential enum value. ISNULL treats a
                    // missing flag as 0, so unflagged rows stay in.
                    sWhere = "WHERE IDOC_ID <> -1 AND IS_DEPENDENT = 0 AND ISNULL(IS_CONFIDENTIAL, 0) <> " + ((int)Wrench_Shared.CEnumerator.Document.ConfidentialFile.Confidential).ToString();
                    // A placeholder column that gives sExtraFields its leading comma. Every later
                    // addition uses ' , ' as its separator.
                    sExtraFields = ",'' AS TEMP_DOC_NO";
                    // Content search runs only when content criteria rows exist. Its result
                    // narrows sWhere, and it brings its own join 106 and extra columns 107.
                    if (oDsInput.Tables["INPUT_CONTENT_SEARCH_CRITERIA_DETAILS"].Rows.Count > 0)
                    {
                        // ROW_COUNT is read here for ContentSearch alone. A value of 0, whether
                        // given directly or produced by unparsable text, becomes 1000. Example:
                        // ROW_COUNT '' → TryParse fails → 0 → 1000 rows passed to ContentSearch.
                        int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROW_COUNT"].ToString(), out iRowCount);
                        if (iRowCount == 0)
                        {
                            iRowCount = 1000;
                        }
                        oDsCriteria = new DataSet();
                        // The table is copied because a DataTable that already belongs to oDsInput
                        // cannot be added to a second DataSet. The copy can be attached to the
                        // fresh oDsCriteria.
                        oDtCriteria = oDsInput.Tables["INPUT_CONTENT_SEARCH_CRITERIA_DETAILS"].Copy();
                        oDsCriteria.Tables.Add(oDtCriteria);
                        // ContentSearch (CSearch.MakeQueryCreation) answers RC_AN_EXCEPTION_OCCURED on each refusal, never Failure; CDocument.SearchDocument's twin compares its success
                        if (ContentSearch(oDsCriteria, iRowCount, ref sContentFilter) != Wrench_Shared.CEnumerator.ReturnCode.Success)
                        {
                            return eReturnCode;
                        }
                        // A non-empty content filter is wrapped in parentheses so any OR inside it
                        // stays bound to this term. An empty one adds FILE_ID=-1, so only rows
                        // carrying that FILE_ID value can match.
                        if (sContentFilter.Length > 0)
                        {
                            sWhere = sWhere + " AND (" + sContentFilter + ")";
                        }
                        else
                        {
                            sWhere += " AND (FILE_ID=-1)";
                        }
                        // Join 106 and extra columns 107 are added only when content criteria are
                        // present. They are space-separated from earlier text.
                        sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 106);
                        sJoins = sJoins + " " + sSql;
                        sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 107);
                        sExtraFields = sExtraFields + " " + sSql;
                    }
                    if (oDsInput.Tables["INPUT_PERSONAL_FOLDER_CRITERIA_DETAILS"].Rows.Count > 0)
                    {
                        // The criteria table is copied into a fresh DataSet for the same reason as
                        // the content criteria above, then handed to CollectPersonalFolderDetails,
                        // which fills oPersonalFolderJoins.
                        oPersonalFolderJoins = new List<string>();
                        oDsCriteria = new DataSet();
                        oDtCriteria = oDsInput.Tables["INPUT_PERSONAL_FOLDER_CRITERIA_DETAILS"].Copy();
                        oDsCriteria.Tables.Add(oDtCriteria);
                        if (CollectPersonalFolderDetails(oDsCriteria, ref oPersonalFolderJoins) == Wrench_Shared.CEnumerator.ReturnCode.Failure)
                        {
                            return eReturnCode;
                        }
                        // Only the first returned join is used, and bPersonalFolderJoined is
                        // passed on to MakeQueryCreation. A null or empty list adds FILE_ID=-1,
                        // the same narrowing used when the content filter is empty.
                        if (oPersonalFolderJoins != null && oPersonalFolderJoins.Count > 0)
                        {
                            sJoins = sJoins + " " + oPersonalFolderJoins[0];
                            bPersonalFolderJoined = true;
                        }
                        else
                        {
                            sWhere += " AND (FILE_ID=-1)";
                        }
                    }
                    // SEARCH_PURPOSE is compared with the names of SearchPurpose members through
                    // ToString. An empty value, or a name other than CreatedByMe or ReceivedBy,
                    // adds nothing.
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SEARCH_PURPOSE"].ToString().Length > 0)
                    {
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SEARCH_PURPOSE"].ToString().Equals(Wrench_Shared.CEnumerator.Document.SearchPurpose.CreatedByMe.ToString()))
                        {
                            // The CreatedByMe purpose appends stored condition 7 as one more AND
                            // term. It takes no parameters, unlike the ReceivedBy case.
                            sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 7);
                            sWhere = sWhere + " AND " + sSql;
                        }
                        else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SEARCH_PURPOSE"].ToString().Equals(Wrench_Shared.CEnumerator.Document.SearchPurpose.ReceivedBy.ToString()))
                        {
                            // The ReceivedBy purpose takes the login id as the only parameter of
                            // SQL 8, which goes into sJoins rather than sWhere.
                            oParams = new List<string>();
                            oParams.Add(moBaton.miLoginId.ToString());
                            sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 8, oParams);
                            // SQL 8 is attached with a comma when sJoins already holds text, for
                            // example after the content or personal folder join, and with a space
                            // otherwise. The other join additions in this method use one or two
                            // spaces.
                            if (sJoins.Length > 0)
                            {
                                sJoins = sJoins + "," + sSql;
                            }
                            else
                            {
                                sJoins = sJoins + " " + sSql;
                            }
                        }
                    }
                }
                else if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Order)
                {
                    // Orders have two forms. Direct keys on ORDER_ID, and AuditTrail keys on
                    // OPERATION_TYPE. Any other search type leaves the pieces empty.
                    if (eSearchType == Wrench_Shared.CEnumerator.Search.SearchType.Direct)
                    {
                        sSelectFields = "ORDER_ID AS ITEM_ID";
                        // The -99999 predicate keeps every row except one whose key equals -99999.
                        // It also gives later ' AND ' terms a WHERE clause to extend.
                        sWhere = "WHERE ORDER_ID <> -99999";
                        sExtraFields = ",'' AS TEMP_ORDER_NO";
                    }
                    else if (eSearchType == Wrench_Shared.CEnumerator.Search.SearchType.AuditTrail)
                    {
                        sSelectFields = "OPERATION_TYPE AS ITEM_ID";
                        sWhere = "WHERE OPERATION_TYPE <> -99999";
                        sExtraFields = ",'' AS TEMP_ORDER_NO";
                    }
                }
                else if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Transmittal && eSearchType == Wrench_Shared.CEnumerator.Search.SearchType.Direct)
                {
                    sSelectFields = "TRANS_ID AS ITEM_ID";
                    sWhere = "WHERE TRANS_ID <> -99999";
                    sExtraFields = ",'' AS TEMP_TRANS_NO";
                }
                else if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Submittal && eSearchType == Wrench_Shared.CEnumerator.Search.SearchType.Direct)
                {
                    sSelectFields = "SUBMITTAL_ID AS ITEM_ID";
                    sWhere = "WHERE SUBMITTAL_ID <> -99999";
                    sExtraFields = ",'' AS TEMP_SUBMITTAL_REF_NO";
                }
                else if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Task && eSearchType == Wrench_Shared.CEnumerator.Search.SearchType.Direct)
                {
                    sSelectFields = "TASK_ID AS ITEM_ID";
                    sWhere = "WHERE TASK_ID <> -99999";
                    sExtraFields = ",'' AS TEMP_TASK_NAME";
                }
                else if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.TaskList && eSearchType == Wrench_Shared.CEnumerator.Search.SearchType.Direct)
                {
                    sSelectFields = "TL_ID AS ITEM_ID";
                    sWhere = "WHERE TL_ID <> -99999";
                    sExtraFields = ",'' AS TEMP_TL_NAME";
                }
                else if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Package && eSearchType == Wrench_Shared.CEnumerator.Search.SearchType.Direct)
                {
                    sSelectFields = "PACKAGE_ID AS ITEM_ID";
                    sWhere = "WHERE PACKAGE_ID <> -99999";
                    sExtraFields = ",'' AS TEMP_PACKAGE_NAME";
                }
                else if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Meeting && eSearchType == Wrench_Shared.CEnumerator.Search.SearchType.Direct)
                {
                    sSelectFields = "MEETING_ID AS ITEM_ID";
                    sWhere = "WHERE MEETING_ID <> -99999";
                    sExtraFields = ",'' AS TEMP_MEETING_REF_NO";
                }
                else if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Minutes && eSearchType == Wrench_Shared.CEnumerator.Search.SearchType.Direct)
                {
                    sSelectFields = "MINUTES_ID AS ITEM_ID";
                    sWhere = "WHERE MINUTES_ID <> -99999";
                    sExtraFields = ",'' AS TEMP_DESCRIPTION";
                }
                else if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.File && eSearchType == Wrench_Shared.CEnumerator.Search.SearchType.Direct)
                {
                    sSelectFields = "FILE_ID AS ITEM_ID";
                    sWhere = "WHERE FILE_ID <> -99999";
                    sExtraFields = ",'' AS TEMP_ORIGINAL_F_NAME";
                }
                else if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.RFI && eSearchType == Wrench_Shared.CEnumerator.Search.SearchType.Direct)
                {
                    sSelectFields = "RFI_ID AS ITEM_ID";
                    sWhere = "WHERE RFI_ID <> -99999";
                    sExtraFields = ",'' AS TEMP_RFI_REF_NO";
                }
                else if ((int)eObjectType == -2 && eSearchType == Wrench_Shared.CEnumerator.Search.SearchType.Direct)
                {
                    sSelectFields = "OBJECT_ID AS ITEM_ID";
                    sWhere = "WHERE OBJECT_ID <> -99999";
                    sExtraFields = ",'' AS TEMP_OBJECT_NAME";
                }
                else if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Project && eSearchType == Wrench_Shared.CEnumerator.Search.SearchType.AuditTrail)
                {
                    sSelectFields = "OBJECT_ID AS ITEM_ID";
                    sWhere = "WHERE OBJECT_ID <> -99999";
                    sExtraFields = ",'' AS TEMP_OBJECT_NAME";
                }
                else if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.RiskRegister && eSearchType == Wrench_Shared.CEnumerator.Search.SearchType.AuditTrail)
                {
                    sSelectFields = "RISK_REGISTER_ID AS ITEM_ID";
                    sWhere = "WHERE RISK_REGISTER_ID <> -99999";
                    sExtraFields = ",'' AS TEMP_OBJECT_NAME";
                }
                else if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Risk)
                {
                    // Both risk branches set the same pieces. ISNULL(RISK_ID,-1) makes a null id
                    // compare as -1, so such rows pass the -99999 test.
                    if (eSearchType == Wrench_Shared.CEnumerator.Search.SearchType.Direct)
                    {
                        sSelectFields = "RISK_ID AS ITEM_ID";
                        sWhere = "WHERE ISNULL(RISK_ID,-1) <> -99999";
                        sExtraFields = ",'' AS TEMP_OBJECT_NAME";
                    }
                    else if (eSearchType == Wrench_Shared.CEnumerator.Search.SearchType.AuditTrail)
                    {
                        sSelectFields = "RISK_ID AS ITEM_ID";
                        sWhere = "WHERE ISNULL(RISK_ID,-1) <> -99999";
                        sExtraFields = ",'' AS TEMP_OBJECT_NAME";
                    }
                }

                // Second phase, run only when criteria rows exist. Each object adds the joins and
                // extra columns its criteria fields need, and MakeFilterCondition then turns the
                // whole criteria table into WHERE terms and, where needed, more joins.
                if (oDsInput.Tables["INPUT_CRITERIA_DETAILS"].Rows.Count > 0)
                {
                    if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Document && eSearchType == Wrench_Shared.CEnumerator.Search.SearchType.Direct)
                    {
                        // Group criteria add join 9 and column 10 once. bGroupJoined then stops
                        // the extra-condition phase from repeating them and keeps the filter-field
                        // phase from adding group columns 22 and 23.
                        if (!bGroupJoined && oDsInput.Tables["INPUT_CRITERIA_DETAILS"].Select("FIELD_NAME = 'GROUP_CODE' OR FIELD_NAME = 'GROUP_DESC' OR FIELD_NAME = 'GROUPCODE_ID'").Length != 0)
                        {
                            bGroupJoined = true;
                            sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 9);
                            sJoins = sJoins + " " + sSql;
                            sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 10);
                            sExtraFields = sExtraFields + " , " + sSql;
                        }
                        // AREA_CODE and AREACODE_ID both add join 11 and column 12. The second
                        // check sees bAreaJoined and skips, so having both fields still yields one
                        // join. bAreaCodeAdded also blocks column 32 in the filter-field phase.
                        if (!bAreaJoined && oDsInput.Tables["INPUT_CRITERIA_DETAILS"].Select("FIELD_NAME = 'AREA_CODE'").Length != 0)
                        {
                            bAreaJoined = true;
                            bAreaCodeAdded = true;
                            sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 11);
                            sJoins = sJoins + " " + sSql;
                            sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 12);
                            sExtraFields = sExtraFields + " , " + sSql;
                        }
                        if (!bAreaJoined && oDsInput.Tables["INPUT_CRITERIA_DETAILS"].Select("FIELD_NAME = 'AREACODE_ID'").Length != 0)
                        {
                            bAreaJoined = true;
                            bAreaCodeAdded = true;
                            sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 11);
                            sJoins = sJoins + " " + sSql;
                            sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 12);
                            sExtraFields = sExtraFields + " , " + sSql;
                        }
                        // Either transmittal field adds join 13 and column 14 once. The
                        // extra-condition phase checks the same flag before adding them.
                        if (!bTransmittalJoined && oDsInput.Tables["INPUT_CRITERIA_DETAILS"].Select("FIELD_NAME = 'TRANSMITTAL_REF_NO' OR  FIELD_NAME = 'TRANS_ID'").Length != 0)
                        {
                            bTransmittalJoined = true;
                            sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 13);
                            sJoins = sJoins + " " + sSql;
                            sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 14);
                            sExtraFields = sExtraFields + " , " + sSql;
                        }
                        // Team join 15 is left out when keyword rows exist, while column 16 is
                        // still added. The filter-field phase uses join 33 and column 34 under the
                        // same keyword rule.
                        if (!bTeamJoined && oDsInput.Tables["INPUT_CRITERIA_DETAILS"].Select("FIELD_NAME = 'WF_TEAM_ID' OR FIELD_NAME = 'WF_TEAM_NAME'").Length != 0)
                        {
                            bTeamJoined = true;
                            if (oDsInput.Tables["INPUT_KEYWORD_SERACH_CRITERIA_DETAILS"].Rows.Count == 0)
                            {
                                sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 15);
                                sJoins = sJoins + " " + sSql;
                            }
                            sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 16);
                            sExtraFields = sExtraFields + " , " + sSql;
                        }
                        // The correspondence criterion adds join 17 and column 18. The
                        // filter-field phase has its own pair, 35 and 36, which it skips once
                        // bCorrespondenceJoined is set here.
                        if (!bCorrespondenceJoined && oDsInput.Tables["INPUT_CRITERIA_DETAILS"].Select("FIELD_NAME = 'CORRESPONDENCE_REF_NO'").Length != 0)
                        {
                            bCorrespondenceJoined = true;
                            sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 17);
                            sJoins = sJoins + " " + sSql;
                            sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 18);
                            sExtraFields = sExtraFields + " , " + sSql;
                        }
                        if (!bOrderTypeJoined && oDsInput.Tables["INPUT_CRITERIA_DETAILS"].Select("FIELD_NAME = 'ORDER_TYPE_DESC' OR FIELD_NAME = 'ORDER_TYPE_ID'").Length != 0)
                        {
                            bOrderTypeJoined = true;
                            sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 19);
                            sJoins = sJoins + " " + sSql;
                            sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 20);
                            sExtraFields = sExtraFields + " , " + sSql;
                        }
                        // Stage-resources fields need the stage join, so join 28 and columns 29
                        // are added first unless already present, followed by SQL 69. Its one
                        // parameter is '' for user origin type 3 and the user's origin code
                        // otherwise. Example: origin type 1 with code 'AB' → parameter 'AB'.
                        if (!bStageResourcesAdded && oDsInput.Tables["INPUT_CRITERIA_DETAILS"].Select("FIELD_NAME = 'CURRENT_STAGE_RESOURCES' OR FIELD_NAME = 'STAGE_STATUS' OR FIELD_NAME = 'VIEW_PURPOSE'").Length != 0)
                        {
                            bStageResourcesAdded = true;
                            if (!bStageJoined)
                            {
                                sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 28);
                                sJoins = sJoins + " " + sSql;
                                sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 29);
                                sExtraFields = sExtraFields + " , " + sSql;
                                bStageJoined = true;
                            }
                            oParams = new List<string>();
                            if (iUserOriginType == 3)
                            {
                                oParams.Add("");
                            }
                            else
                            {
                                oParams.Add(sUserOriginCode);
                            }
                            sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 69, oParams);
                            sExtraFields = sExtraFields + " , " + sSql;
                        }
                        // Either latest-transmittal field adds join 24 and column 25 once. The
                        // filter-field phase checks the same flag.
                        if (!bLatestTransJoined && oDsInput.Tables["INPUT_CRITERIA_DETAILS"].Select("FIELD_NAME = 'LATEST_TRANS_REFNO' OR FIELD_NAME = 'LATEST_TRANS_RELEASED_ON'").Length != 0)
                        {
                            bLatestTransJoined = true;
                            sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 24);
                            sJoins = sJoins + " " + sSql;
                            sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 25);
                            sExtraFields = sExtraFields + " , " + sSql;
                        }
                        // STAGE_STATUS and VIEW_PURPOSE also trigger the stage-resources block
                        // above, which sets bStageJoined. This block therefore adds the stage join
                        // only when STAGE_NAME or ACTIVATED_ON appear without a stage-resources
                        // field.
                        if (!bStageJoined && oDsInput.Tables["INPUT_CRITERIA_DETAILS"].Select("FIELD_NAME = 'STAGE_NAME'  OR FIELD_NAME = 'ACTIVATED_ON' OR FIELD_NAME = 'STAGE_STATUS' OR FIELD_NAME = 'VIEW_PURPOSE'").Length != 0)
                        {
                            bStageJoined = true;
                            sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 28);
                            sJoins = sJoins + " " + sSql;
                            sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 29);
                            sExtraFields = sExtraFields + " , " + sSql;
                        }
                    }
                    else if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Order && eSearchType == Wrench_Shared.CEnumerator.Search.SearchType.Direct)
                    {
                        // For direct order searches, LOGIN_NAME adds expression 46 to both the
                        // extra fields and the select list, without any join.
                        if (oDsInput.Tables["INPUT_CRITERIA_DETAILS"].Select("FIELD_NAME = 'LOGIN_NAME'").Length != 0)
                        {
                            sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 46);
                            sExtraFields = sExtraFields + " , " + sSql;
                            sSelectFields = sSelectFields + " , " + sSql;
                        }
                    }
                    else if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Order && eSearchType == Wrench_Shared.CEnumerator.Search.SearchType.AuditTrail)
                    {
                        // For order audit searches, a GROUP_CODE criterion adds expression 111 to
                        // both column lists and join 76.
                        if (oDsInput.Tables["INPUT_CRITERIA_DETAILS"].Select("FIELD_NAME = 'GROUP_CODE'").Length != 0)
                        {
                            sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 111);
                            sExtraFields = sExtraFields + " , " + sSql;
                            sSelectFields = sSelectFields + " , " + sSql;
                            sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 76);
                            sJoins = sJoins + " " + sSql;
                        }
                    }
                    else if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Transmittal && eSearchType == Wrench_Shared.CEnumerator.Search.SearchType.Direct)
                    {
                        // Picks rows for LOGIN_NAME_TO whose FIELD_VALUE is neither null nor
                        // empty, since ISNULL in a DataTable expression maps null to ''. Merging
                        // them into a new DataSet gives MakeFilterConditionLov a table holding
                        // only those rows, which then extends sWhere and sJoins.
                        oRows = oDsInput.Tables["INPUT_CRITERIA_DETAILS"].Select("FIELD_NAME = 'LOGIN_NAME_TO' AND ISNULL(FIELD_VALUE,'') <> ''");
                        if (oRows != null && oRows.Length != 0)
                        {
                            oDsLovCriteria = new DataSet();
                            oDsLovCriteria.Merge(oRows);
                            MakeFilterConditionLov(Wrench_Shared.CEnumerator.Search.MakeFilterFor.Standard, oDsLovCriteria.Tables[0], eObjectType, ref sWhere, ref sJoins);
                        }
                        // LOGIN_NAME_CC rows are handled separately in the same way. The CC and TO
                        // conditions are therefore built by two calls and appended one after the
                        // other.
                        oRows = oDsInput.Tables["INPUT_CRITERIA_DETAILS"].Select("FIELD_NAME = 'LOGIN_NAME_CC' AND ISNULL(FIELD_VALUE,'') <> ''");
                        if (oRows != null && oRows.Length != 0)
                        {
                            oDsLovCriteria = new DataSet();
                            oDsLovCriteria.Merge(oRows);
                            MakeFilterConditionLov(Wrench_Shared.CEnumerator.Search.MakeFilterFor.Standard, oDsLovCriteria.Tables[0], eObjectType, ref sWhere, ref sJoins);
                        }
                    }
                    else if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.TaskList && eSearchType == Wrench_Shared.CEnumerator.Search.SearchType.Direct)
                    {
                        // For task list searches, a GROUP_CODE criterion adds join 59 and column
                        // 67.
                        if (oDsInput.Tables["INPUT_CRITERIA_DETAILS"].Select("FIELD_NAME = 'GROUP_CODE'").Length != 0)
                        {
                            sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 59);
                            sJoins = sJoins + "  " + sSql;
                            sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 67);
                            sExtraFields = sExtraFields + " , " + sSql;
                        }
                    }
                    else if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Meeting && eSearchType == Wrench_Shared.CEnumerator.Search.SearchType.Direct)
                    {
                        // For meeting searches, any participant field adds join 85 and column 87
                        // once, however many of those fields are present.
                        if (oDsInput.Tables["INPUT_CRITERIA_DETAILS"].Select("FIELD_NAME = 'ORGANIZER' OR FIELD_NAME = 'INVITEE' OR FIELD_NAME = 'APPROVER' OR FIELD_NAME = 'CHAIRPERSON' OR FIELD_NAME = 'LOGIN_NAME'").Length != 0)
                        {
                            sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 85);
                            sJoins = sJoins + "  " + sSql;
                            sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 87);
                            sExtraFields = sExtraFields + " , " + sSql;
                        }
                    }
                    else if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Minutes && eSearchType == Wrench_Shared.CEnumerator.Search.SearchType.Direct)
                    {
                        // For minutes searches, LOGIN_NAME or MINUTES_TYPE adds join 95 and column
                        // 94.
                        if (oDsInput.Tables["INPUT_CRITERIA_DETAILS"].Select("FIELD_NAME = 'LOGIN_NAME' OR FIELD_NAME = 'MINUTES_TYPE'").Length != 0)
                        {
                            sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 95);
                            sJoins = sJoins + "  " + sSql;
                            sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 94);
                            sExtraFields = sExtraFields + " , " + sSql;
                        }
                    }
                    else if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Task && eSearchType == Wrench_Shared.CEnumerator.Search.SearchType.Direct
                        && !bTaskStageJoined
                        && oDsInput.Tables["INPUT_CRITERIA_DETAILS"].Select("FIELD_NAME = 'STAGE_NAME'  OR FIELD_NAME = 'ACTIVATED_ON' OR FIELD_NAME = 'STAGE_STATUS' OR FIELD_NAME = 'VIEW_PURPOSE'").Length != 0)
                    {
                        // For task searches, stage fields add task stage join 91 and columns 92.
                        // bTaskStageJoined keeps the filter-field and extra-condition phases from
                        // adding them again.
                        bTaskStageJoined = true;
                        sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 91);
                        sJoins = sJoins + " " + sSql;
                        sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 92);
                        sExtraFields = sExtraFields + " , " + sSql;
                    }
                    // Every criteria row, for every object type, goes through MakeFilterCondition
                    // in Standard mode. It runs after the joins above, so the terms it writes can
                    // refer to joined columns.
                    if (MakeFilterCondition(Wrench_Shared.CEnumerator.Search.MakeFilterFor.Standard, oDsInput.Tables["INPUT_CRITERIA_DETAILS"], eObjectType, eSearchType, ref sWhere, ref sJoins) == Wrench_Shared.CEnumerator.ReturnCode.Failure)
                    {
                        return eReturnCode;
                    }
                }

                // Custom fields are needed for custom criteria, custom LOV criteria, a filter
                // field named like 'Char_%', or an extra condition containing 'Char_'. In a
                // DataTable expression, LIKE treats only * and % as wildcards, so the underscore
                // is literal and the pattern matches names starting with 'Char_'.
                if (oDsInput.Tables["INPUT_CUST_CRITERIA_DETAILS"].Rows.Count > 0
                    || (oDsInput.Tables["INPUT_FILTER_FIELDS"].Rows.Count > 0 && oDsInput.Tables["INPUT_FILTER_FIELDS"].Select("FIELD_NAME like 'Char_%'").Length != 0)
                    || (sAdditionalFilterCondition != null && sAdditionalFilterCondition.Length > 0 && sAdditionalFilterCondition.Contains("Char_"))
                    || oDsInput.Tables["INPUT_CUST_LOV_CRITERIA_DETAILS"].Rows.Count > 0)
                {
                    // Only direct searches get custom fields. For other search types the trigger
                    // above has no effect.
                    if (eSearchType == Wrench_Shared.CEnumerator.Search.SearchType.Direct)
                    {
                        // The object type's integer value is the parameter of CustomFields SQL 25.
                        // FIELDS_LIST from its first row is appended as it stands. When there is
                        // no row, nothing is appended, but the custom filters below still run.
                        oParams = new List<string>();
                        oParams.Add(((int)eObjectType).ToString());
                        sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.CustomFields, 25, oParams);
                        oDsCustFields = oCDBManager.GetData(sSql, bAllowDirtyReads);
                        if (oDsCustFields != null && oDsCustFields.Tables.Count > 0 && oDsCustFields.Tables[0].Rows.Count > 0)
                        {
                            sExtraFields = sExtraFields + " , " + oDsCustFields.Tables[0].Rows[0]["FIELDS_LIST"].ToString();
                        }
                        // Custom criteria and custom LOV criteria each go through
                        // MakeFilterCondition in their own mode. Short-circuit evaluation skips
                        // the call when a table has no rows.
                        if (oDsInput.Tables["INPUT_CUST_CRITERIA_DETAILS"].Rows.Count > 0
                            && MakeFilterCondition(Wrench_Shared.CEnumerator.Search.MakeFilterFor.CustomField, oDsInput.Tables["INPUT_CUST_CRITERIA_DETAILS"], eObjectType, eSearchType, ref sWhere, ref sJoins) == Wrench_Shared.CEnumerator.ReturnCode.Failure)
                        {
                            return eReturnCode;
                        }
                        if (oDsInput.Tables["INPUT_CUST_LOV_CRITERIA_DETAILS"].Rows.Count > 0
                            && MakeFilterCondition(Wrench_Shared.CEnumerator.Search.MakeFilterFor.CustomLov, oDsInput.Tables["INPUT_CUST_LOV_CRITERIA_DETAILS"], eObjectType, eSearchType, ref sWhere, ref sJoins) == Wrench_Shared.CEnumerator.ReturnCode.Failure)
                        {
                            return eReturnCode;
                        }
                    }
                }

                // Third phase: each requested display field is appended to the select list. For
                // documents and tasks, fields that live in other tables first bring in their joins
                // or computed columns.
                if (oDsInput.Tables["INPUT_FILTER_FIELDS"].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables["INPUT_FILTER_FIELDS"].Rows.Count; i++)
                    {
                        string sFieldName = oDsInput.Tables["INPUT_FILTER_FIELDS"].Rows[i]["FIELD_NAME"].ToString();
                        if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Document)
                        {
                            // Group columns 22 and 23 come from the filter fields only when
                            // criteria did not already add the group join. Each flag lets its
                            // column be added once.
                            if (!bGroupJoined)
                            {
                                // These Select calls scan the whole filter table, not the current
                                // row, so they fire on the first pass through the loop. The flags
                                // keep later passes from repeating them.
                                if (!bGroupCodeAdded && oDsInput.Tables["INPUT_FILTER_FIELDS"].Select("FIELD_NAME = 'GROUP_CODE'").Length != 0)
                                {
                                    bGroupCodeAdded = true;
                                    sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 22);
                                    sExtraFields = sExtraFields + " , " + sSql;
                                }
                                if (!bGroupDescAdded && oDsInput.Tables["INPUT_FILTER_FIELDS"].Select("FIELD_NAME = 'GROUP_DESC'").Length != 0)
                                {
                                    bGroupDescAdded = true;
                                    sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 23);
                                    sExtraFields = sExtraFields + " , " + sSql;
                                }
                            }
                            if (!bLatestTransJoined && oDsInput.Tables["INPUT_FILTER_FIELDS"].Select("FIELD_NAME = 'LATEST_TRANS_REFNO' OR FIELD_NAME = 'LATEST_TRANS_RELEASED_ON'").Length != 0)
                            {
                                bLatestTransJoined = true;
                                sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 24);
                                sJoins = sJoins + " " + sSql;
                                sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 25);
                                sExtraFields = sExtraFields + " , " + sSql;
                            }
                            // This check and the ones below test only the current row's field
                            // name, so each fires on the pass for its own field.
                            if (!bStageResourcesAdded
                                && (sFieldName.Equals("CURRENT_STAGE_RESOURCES") || sFieldName.Equals("STAGE_STATUS") || sFieldName.Equals("VIEW_PURPOSE")))
                            {
                                bStageResourcesAdded = true;
                                if (!bStageJoined)
                                {
                                    sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 28);
                                    sJoins = sJoins + " " + sSql;
                                    sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 29);
                                    sExtraFields = sExtraFields + " , " + sSql;
                                    bStageJoined = true;
                                }
                                oParams = new List<string>();
                                if (iUserOriginType == 3)
                                {
                                    oParams.Add("");
                                }
                                else
                                {
                                    oParams.Add(sUserOriginCode);
                                }
                                sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 69, oParams);
                                sExtraFields = sExtraFields + " , " + sSql;
                            }
                            // SENT_TO triggers the stage join here, in addition to the fields used
                            // in the criteria phase.
                            if (!bStageJoined
                                && (sFieldName.Equals("STAGE_NAME") || sFieldName.Equals("SENT_TO") || sFieldName.Equals("ACTIVATED_ON") || sFieldName.Equals("STAGE_STATUS") || sFieldName.Equals("VIEW_PURPOSE")))
                            {
                                bStageJoined = true;
                                sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 28);
                                sJoins = sJoins + " " + sSql;
                                sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 29);
                                sExtraFields = sExtraFields + " , " + sSql;
                            }
                            // Current stage column 27 needs the stage join. Example: filter fields
                            // CURRENT_STAGE then STAGE_NAME → the first pass adds 27 and join 28
                            // with columns 29, and the second pass finds bStageJoined set and adds
                            // nothing.
                            if (!bCurrentStageAdded
                                && (sFieldName.Equals("CURRENT_STAGE") || sFieldName.Equals("STAGE_STATUS") || sFieldName.Equals("VIEW_PURPOSE")))
                            {
                                bCurrentStageAdded = true;
                                sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 27);
                                sExtraFields = sExtraFields + " , " + sSql;
                                if (!bStageJoined)
                                {
                                    bStageJoined = true;
                                    sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 28);
                                    sJoins = sJoins + " " + sSql;
                                    sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 29);
                                    sExtraFields = sExtraFields + " , " + sSql;
                                }
                            }
                            // CN_REF_NO and CR_REF_NO carry no flag, so each occurrence in the
                            // filter table appends its expression. When sExtraFields is empty, the
                            // ' , ' prefix still gives the expression the same leading separator.
                            if (sFieldName.Equals("CN_REF_NO"))
                            {
                                sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 30);
                                if (sExtraFields.Length > 0)
                                {
                                    sExtraFields = sExtraFields + " , " + sSql;
                                }
                                else
                                {
                                    sExtraFields = " , " + sSql;
                                }
                            }
                            if (sFieldName.Equals("CR_REF_NO"))
                            {
                                sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 31);
                                sExtraFields = sExtraFields + " , " + sSql;
                            }
                            // Area column 32 is added only when no area join exists yet and the
                            // extra condition does not mention AREA_CODE. In that case the
                            // extra-condition phase adds join 11 and column 12 instead.
                            if (!bAreaCodeAdded && sFieldName.Equals("AREA_CODE") && !bAreaJoined
                                && (sAdditionalFilterCondition == null || !sAdditionalFilterCondition.Contains("AREA_CODE")))
                            {
                                bAreaCodeAdded = true;
                                sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 32);
                                sExtraFields = sExtraFields + " , " + sSql;
                            }
                            // WF_TEAM_NAME in the filters adds join 33 only when there are no
                            // keyword rows, and always adds column 34.
                            if (!bTeamJoined && oDsInput.Tables["INPUT_FILTER_FIELDS"].Select("FIELD_NAME = 'WF_TEAM_NAME'").Length != 0)
                            {
                                bTeamJoined = true;
                                if (oDsInput.Tables["INPUT_KEYWORD_SERACH_CRITERIA_DETAILS"].Rows.Count == 0)
                                {
                                    sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 33);
                                    sJoins = sJoins + " " + sSql;
                                }
                                sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 34);
                                sExtraFields = sExtraFields + " , " + sSql;
                            }
                        }
                        // For task searches, CURRENT_STAGE adds column 90, REMAINING_QUANTITY adds
                        // column 100, and stage fields add task stage join 91 with columns 92,
                        // each guarded by its flag except REMAINING_QUANTITY.
                        if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Task)
                        {
                            if (!bTaskCurrentStageAdded && sFieldName.Equals("CURRENT_STAGE"))
                            {
                                bTaskCurrentStageAdded = true;
                                sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 90);
                                sExtraFields = sExtraFields + " , " + sSql;
                            }
                            if (sFieldName.Equals("REMAINING_QUANTITY"))
                            {
                                sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 100);
                                sExtraFields = sExtraFields + " , " + sSql;
                            }
                            if (!bTaskStageJoined
                                && (sFieldName.Equals("ACTIVATED_ON") || sFieldName.Equals("STAGE_STATUS") || sFieldName.Equals("VIEW_PURPOSE")))
                            {
                                bTaskStageJoined = true;
                                sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 91);
                                sJoins = sJoins + " " + sSql;
                                sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 92);
                                sExtraFields = sExtraFields + " , " + sSql;
                            }
                        }
                        // The field name is appended as given, after ' , '. Anything placed before
                        // this line only added joins or extra columns.
                        sSelectFields = sSelectFields + " , " + sFieldName;
                    }
                    // The correspondence join for filter fields uses 35 and 36 and is skipped when
                    // the criteria phase already set bCorrespondenceJoined.
                    if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Document && !bCorrespondenceJoined
                        && oDsInput.Tables["INPUT_FILTER_FIELDS"].Select("FIELD_NAME = 'CORRESPONDENCE_REF_NO'").Length != 0)
                    {
                        bCorrespondenceJoined = true;
                        sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 35);
                        sJoins = sJoins + " " + sSql;
                        sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 36);
                        sExtraFields = sExtraFields + " , " + sSql;
                    }
                    // TO_USER and CC_USER add transmittal columns 60 and 61. No join is added for
                    // them.
                    if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Transmittal && oDsInput.Tables["INPUT_FILTER_FIELDS"].Select("FIELD_NAME = 'TO_USER'").Length != 0)
                    {
                        sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 60);
                        sExtraFields = sExtraFields + " , " + sSql;
                    }
                    if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Transmittal && oDsInput.Tables["INPUT_FILTER_FIELDS"].Select("FIELD_NAME = 'CC_USER'").Length != 0)
                    {
                        sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 61);
                        sExtraFields = sExtraFields + " , " + sSql;
                    }
                    // Each object's key column is appended when the caller did not list it.
                    // Example: document filter fields DOC_NO and TITLE give 'IDOC_ID AS ITEM_ID ,
                    // DOC_NO , TITLE ,IDOC_ID'. Risk, project and risk register searches get no
                    // key column here.
                    if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Document && oDsInput.Tables["INPUT_FILTER_FIELDS"].Select("FIELD_NAME = 'IDOC_ID'").Length == 0)
                    {
                        sSelectFields += " ,IDOC_ID";
                    }
                    if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Package && oDsInput.Tables["INPUT_FILTER_FIELDS"].Select("FIELD_NAME = 'PACKAGE_ID'").Length == 0)
                    {
                        sSelectFields += " ,PACKAGE_ID";
                    }
                    if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Order && eSearchType == Wrench_Shared.CEnumerator.Search.SearchType.Direct
                        && oDsInput.Tables["INPUT_FILTER_FIELDS"].Select("FIELD_NAME = 'ORDER_ID'").Length == 0)
                    {
                        sSelectFields += " ,ORDER_ID";
                    }
                    if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Submittal && oDsInput.Tables["INPUT_FILTER_FIELDS"].Select("FIELD_NAME = 'SUBMITTAL_ID'").Length == 0)
                    {
                        sSelectFields += " ,SUBMITTAL_ID";
                    }
                    if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Task && oDsInput.Tables["INPUT_FILTER_FIELDS"].Select("FIELD_NAME = 'TASK_ID'").Length == 0)
                    {
                        sSelectFields += " ,TASK_ID";
                    }
                    if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.TaskList && oDsInput.Tables["INPUT_FILTER_FIELDS"].Select("FIELD_NAME = 'TL_ID'").Length == 0)
                    {
                        sSelectFields += " ,TL_ID";
                    }
                    if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Transmittal && oDsInput.Tables["INPUT_FILTER_FIELDS"].Select("FIELD_NAME = 'TRANS_ID'").Length == 0)
                    {
                        sSelectFields += " ,TRANS_ID";
                    }
                    if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Meeting && oDsInput.Tables["INPUT_FILTER_FIELDS"].Select("FIELD_NAME = 'MEETING_ID'").Length == 0)
                    {
                        sSelectFields += " ,MEETING_ID";
                    }
                    if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Minutes && oDsInput.Tables["INPUT_FILTER_FIELDS"].Select("FIELD_NAME = 'MINUTES_ID'").Length == 0)
                    {
                        sSelectFields += " ,MINUTES_ID";
                    }
                    if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.File && oDsInput.Tables["INPUT_FILTER_FIELDS"].Select("FIELD_NAME = 'FILE_ID'").Length == 0)
                    {
                        sSelectFields += " ,FILE_ID";
                    }
                    if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.RFI && oDsInput.Tables["INPUT_FILTER_FIELDS"].Select("FIELD_NAME = 'RFI_ID'").Length == 0)
                    {
                        sSelectFields += " ,RFI_ID";
                    }
                    if ((int)eObjectType == -2 && oDsInput.Tables["INPUT_FILTER_FIELDS"].Select("FIELD_NAME = 'OBJECT_ID'").Length == 0)
                    {
                        sSelectFields += " ,OBJECT_ID";
                    }
                }
                else if (eSearchType != Wrench_Shared.CEnumerator.Search.SearchType.AuditTrail)
                {
                    if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Document)
                    {
                        if (eEffectiveSearchType == Wrench_Shared.CEnumerator.Search.SearchType.Association)
                        {
                            sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 37);
                            sSelectFields = sSelectFields + " , " + sSql;
                        }
                        else
                        {
                            sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 38);
                            sSelectFields = sSelectFields + " , " + sSql;
                        }
                    }
                    else if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Order)
                    {
                        sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 47);
                        sSelectFields = sSelectFields + " , " + sSql;
                    }
                    else if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Transmittal)
                    {
                        sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 50);
                        sSelectFields = sSelectFields + " , " + sSql;
                    }
                    else if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Submittal)
                    {
                        sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 51);
                        sSelectFields = sSelectFields + " , " + sSql;
                    }
                    else if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Task)
                    {
                        sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 54);
                        sSelectFields = sSelectFields + " , " + sSql;
                    }
                    else if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.TaskList)
                    {
                        sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 55);
                        sSelectFields = sSelectFields + " , " + sSql;
                    }
                    else if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Package)
                    {
                        sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 57);
                        sSelectFields = sSelectFields + " , " + sSql;
                    }
                    else if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Meeting)
                    {
                        sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 84);
                        sSelectFields = sSelectFields + " , " + sSql;
                    }
                    else if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.File)
                    {
                        sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 89);
                        sSelectFields = sSelectFields + " , " + sSql;
                    }
                    else if ((int)eObjectType == -2)
                    {
                        sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 64);
                        sSelectFields = sSelectFields + " , " + sSql;
                    }
                    else if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Minutes)
                    {
                        sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 99);
                        sSelectFields = sSelectFields + " , " + sSql;
                    }
                    else if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.RFI)
                    {
                        sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 105);
                        sSelectFields = sSelectFields + " , " + sSql;
                    }
                    else if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Risk)
                    {
                        sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 114);
                        sSelectFields = sSelectFields + " , " + sSql;
                    }
                }

                // Fourth phase, for document searches only: the caller's extra condition is
                // scanned for field names with plain substring tests, so fields the condition
                // refers to get their joins even when they were neither criteria nor filter
                // fields.
                if (sAdditionalFilterCondition != null && sAdditionalFilterCondition.Length > 0 && eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Document)
                {
                    // The group join is added here only when neither group column was added in the
                    // filter phase, so the join and the columns 22 and 23 do not end up together.
                    if (!bGroupJoined
                        && (sAdditionalFilterCondition.Contains("GROUP_CODE") || sAdditionalFilterCondition.Contains("GROUP_DESC") || sAdditionalFilterCondition.Contains("GROUPCODE_ID"))
                        && !bGroupCodeAdded && !bGroupDescAdded)
                    {
                        bGroupJoined = true;
                        sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 9);
                        sJoins = sJoins + " " + sSql;
                        sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 10);
                        sExtraFields = sExtraFields + " , " + sSql;
                    }
                    // Either area name adds join 11 and column 12. Setting both flags makes the
                    // area join single however many phases name the field.
                    if (!bAreaJoined
                        && (sAdditionalFilterCondition.Contains("AREA_CODE") || sAdditionalFilterCondition.Contains("AREACODE_ID")))
                    {
                        bAreaJoined = true;
                        bAreaCodeAdded = true;
                        sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 11);
                        sJoins = sJoins + " " + sSql;
                        sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 12);
                        sExtraFields = sExtraFields + " , " + sSql;
                    }
                    if (!bTransmittalJoined
                        && (sAdditionalFilterCondition.Contains("TRANSMITTAL_REF_NO") || sAdditionalFilterCondition.Contains("TRANS_ID")))
                    {
                        bTransmittalJoined = true;
                        sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 13);
                        sJoins = sJoins + " " + sSql;
                        sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 14);
                        sExtraFields = sExtraFields + " , " + sSql;
                    }
                    // Only WF_TEAM_ID triggers the team join here. The keyword rule matches the
                    // criteria phase.
                    if (!bTeamJoined && sAdditionalFilterCondition.Contains("WF_TEAM_ID"))
                    {
                        bTeamJoined = true;
                        if (oDsInput.Tables["INPUT_KEYWORD_SERACH_CRITERIA_DETAILS"].Rows.Count == 0)
                        {
                            sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 15);
                            sJoins = sJoins + " " + sSql;
                        }
                        sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 16);
                        sExtraFields = sExtraFields + " , " + sSql;
                    }
                    if (!bCorrespondenceJoined && sAdditionalFilterCondition.Contains("CORRESPONDENCE_REF_NO"))
                    {
                        bCorrespondenceJoined = true;
                        sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 17);
                        sJoins = sJoins + " " + sSql;
                        sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 18);
                        sExtraFields = sExtraFields + " , " + sSql;
                    }
                    if (!bOrderTypeJoined
                        && (sAdditionalFilterCondition.Contains("ORDER_TYPE_DESC") || sAdditionalFilterCondition.Contains("ORDER_TYPE_ID")))
                    {
                        bOrderTypeJoined = true;
                        sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 19);
                        sJoins = sJoins + " " + sSql;
                        sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 20);
                        sExtraFields = sExtraFields + " , " + sSql;
                    }
                    // As in the criteria phase, the stage join comes before SQL 69. Substring
                    // tests mean a condition on STAGE_STATUS also sets bStageResourcesAdded and
                    // adds the origin-based column.
                    if (!bStageResourcesAdded
                        && (sAdditionalFilterCondition.Contains("CURRENT_STAGE_RESOURCES") || sAdditionalFilterCondition.Contains("STAGE_STATUS") || sAdditionalFilterCondition.Contains("VIEW_PURPOSE")))
                    {
                        bStageResourcesAdded = true;
                        if (!bStageJoined)
                        {
                            sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 28);
                            sJoins = sJoins + " " + sSql;
                            sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 29);
                            sExtraFields = sExtraFields + " , " + sSql;
                            bStageJoined = true;
                        }
                        oParams = new List<string>();
                        if (iUserOriginType == 3)
                        {
                            oParams.Add("");
                        }
                        else
                        {
                            oParams.Add(sUserOriginCode);
                        }
                        sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 69, oParams);
                        sExtraFields = sExtraFields + " , " + sSql;
                    }
                    // Only LATEST_TRANS_REFNO is tested here. LATEST_TRANS_RELEASED_ON on its own
                    // does not add join 24.
                    if (!bLatestTransJoined && sAdditionalFilterCondition.Contains("LATEST_TRANS_REFNO"))
                    {
                        bLatestTransJoined = true;
                        sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 24);
                        sJoins = sJoins + " " + sSql;
                        sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 25);
                        sExtraFields = sExtraFields + " , " + sSql;
                    }
                    if (!bStageJoined
                        && (sAdditionalFilterCondition.Contains("SENT_TO") || sAdditionalFilterCondition.Contains("STAGE_NAME") || sAdditionalFilterCondition.Contains("STAGE_STATUS") || sAdditionalFilterCondition.Contains("VIEW_PURPOSE")))
                    {
                        bStageJoined = true;
                        sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 28);
                        sJoins = sJoins + " " + sSql;
                        sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 29);
                        sExtraFields = sExtraFields + " , " + sSql;
                    }
                    // Contains('CURRENT_STAGE') is also true for 'CURRENT_STAGE_RESOURCES'. A
                    // condition on that field therefore adds column 27 as well as the
                    // stage-resources column 69.
                    if (!bCurrentStageAdded
                        && (sAdditionalFilterCondition.Contains("CURRENT_STAGE") || sAdditionalFilterCondition.Contains("ACTIVATED_ON") || sAdditionalFilterCondition.Contains("STAGE_STATUS") || sAdditionalFilterCondition.Contains("VIEW_PURPOSE")))
                    {
                        bCurrentStageAdded = true;
                        sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 27);
                        sExtraFields = sExtraFields + " , " + sSql;
                        if (!bStageJoined)
                        {
                            bStageJoined = true;
                            sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 28);
                            sJoins = sJoins + " " + sSql;
                            sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 29);
                            sExtraFields = sExtraFields + " , " + sSql;
                        }
                    }
                    // CN_REF_NO and CR_REF_NO from the condition add their columns only when the
                    // same name is not among the filter fields, where the loop above would already
                    // have added them.
                    if (oDsInput.Tables["INPUT_FILTER_FIELDS"].Select("FIELD_NAME = 'CN_REF_NO'").Length == 0 && sAdditionalFilterCondition.Contains("CN_REF_NO"))
                    {
                        sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 30);
                        if (sExtraFields.Length > 0)
                        {
                            sExtraFields = sExtraFields + " , " + sSql;
                        }
                        else
                        {
                            sExtraFields = " , " + sSql;
                        }
                    }
                    if (oDsInput.Tables["INPUT_FILTER_FIELDS"].Select("FIELD_NAME = 'CR_REF_NO'").Length == 0 && sAdditionalFilterCondition.Contains("CR_REF_NO"))
                    {
                        sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 31);
                        sExtraFields = sExtraFields + " , " + sSql;
                    }
                }

                // For task searches, the extra condition is scanned the same way for current-stage
                // and stage fields, under the flags set earlier.
                if (sAdditionalFilterCondition != null && sAdditionalFilterCondition.Length > 0 && eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Task)
                {
                    if (!bTaskCurrentStageAdded && sAdditionalFilterCondition.Contains("CURRENT_STAGE"))
                    {
                        bTaskCurrentStageAdded = true;
                        sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 90);
                        sExtraFields = sExtraFields + " , " + sSql;
                    }
                    if (!bTaskStageJoined
                        && (sAdditionalFilterCondition.Contains("ACTIVATED_ON") || sAdditionalFilterCondition.Contains("STAGE_STATUS") || sAdditionalFilterCondition.Contains("VIEW_PURPOSE")))
                    {
                        bTaskStageJoined = true;
                        sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 91);
                        sJoins = sJoins + " " + sSql;
                        sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 92);
                        sExtraFields = sExtraFields + " , " + sSql;
                    }
                }

                // Every single quote in the caller's condition is replaced with the marker text
                // *_NCS_SINGLE_QUOTES_* before the condition is wrapped in parentheses and ANDed
                // onto sWhere. The substring checks above ran on the unchanged text.
                if (sAdditionalFilterCondition != null && sAdditionalFilterCondition.Length > 0)
                {
                    sAdditionalFilterCondition = sAdditionalFilterCondition.Replace("'", "*_NCS_SINGLE_QUOTES_*");
                    sWhere += " AND ( " + sAdditionalFilterCondition + " )";
                }

                // For document searches, a configuration value decides whether an origin-based
                // join limits the results to the login's discipline and origin.
                if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Document)
                {
                    // A failed read of RESTRICT_ORIGIN_WISE_DOC_ACCESS stops the search with
                    // Document message 401. Any value other than 1 leaves the search unrestricted.
                    if (oCDBManager.GetFieldValue<int>("CONFIG_DOC", "RESTRICT_ORIGIN_WISE_DOC_ACCESS", ref iRestrictOriginWise, null) != Wrench_Shared.CEnumerator.ReturnCode.Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Document, 401, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failure, null);
                        return eReturnCode;
                    }
                    if (iRestrictOriginWise == 1)
                    {
                        oParams = new List<string>();
                        oParams.Add(moBaton.msLoginName);
                        // The login's DISPLN_CODE and ORIGIN_CODE come from Document SQL 2,
                        // narrowed by FilterFields, and are read with dirty reads off. When no row
                        // is returned, the search stops with Document message 237.
                        dsUserDetails = new DataSet();
                        dsUserDetails = oCDBManager.GetData(
                            CSQLManager.FilterFields(
                                CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Document, 2, oParams),
                                "DISPLN_CODE,ORIGIN_CODE"), false);
                        if (dsUserDetails == null
                            || dsUserDetails.Tables.Count <= 0
                            || dsUserDetails.Tables[0].Rows.Count <= 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Document, 237, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failure, null);
                            return eReturnCode;
                        }
                        sOriginCode = dsUserDetails.Tables[0].Rows[0]["ORIGIN_CODE"].ToString().Trim();
                        // The trimmed origin letter maps I→3, V→1, C→0 and O→2. Any other letter
                        // leaves iOriginType at -1.
                        switch (sOriginCode)
                        {
                            case "I":
                                iOriginType = 3;
                                break;
                            case "V":
                                iOriginType = 1;
                                break;
                            case "C":
                                iOriginType = 0;
                                break;
                            case "O":
                                iOriginType = 2;
                                break;
                        }
                        // Type 3 gets no join. Every other value, -1 included, adds join 116,
                        // whose two parameters are the discipline code and the origin type.
                        if (iOriginType != 3)
                        {
                            oParams = new List<string>();
                            oParams.Add(dsUserDetails.Tables[0].Rows[0]["DISPLN_CODE"].ToString());
                            oParams.Add(iOriginType.ToString());
                            sSql = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Search, 116, oParams);
                            sJoins = sJoins + "  " + sSql;
                        }
                    }
                }

                sOrderBy = string.Empty;
                // Fifth phase: each sort row contributes its field and direction. sSortDirection
                // and iSortOrder are reset per row so a previous row's direction does not carry
                // over.
                if (oDsInput.Tables["INPUT_SORT_ORDER"].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables["INPUT_SORT_ORDER"].Rows.Count; i++)
                    {
                        sSortDirection = string.Empty;
                        iSortOrder = 0;
                        // The Select checks the whole sort table for any non-zero SORT_ORDER,
                        // while the second test reads only this row. If no row is non-zero, or the
                        // parsed value is not a SortOrder member, this row gets no direction word.
                        if (oDsInput.Tables["INPUT_SORT_ORDER"].Select("SORT_ORDER <>" + 0.ToString()).Length != 0
                            && oDsInput.Tables["INPUT_SORT_ORDER"].Rows[i]["SORT_ORDER"].ToString().Length > 0)
                        {
                            int.TryParse(oDsInput.Tables["INPUT_SORT_ORDER"].Rows[i]["SORT_ORDER"].ToString(), out iSortOrder);
                            if (Enum.IsDefined(typeof(Wrench_Shared.CEnumerator.Search.SortOrder), iSortOrder))
                            {
                                sSortDirection = Wrench_Shared.CEnumerator.Search.SortOrderType((Wrench_Shared.CEnumerator.Search.SortOrder)iSortOrder);
                            }
                        }
                        // A sort field is used only if it also appears in INPUT_FILTER_FIELDS.
                        // CompileSQL is applied to the name inside the Select expression, while
                        // the raw name goes into ORDER BY. Example: rows DOC_NO and TITLE, both
                        // filter fields → ' DOC_NO d1 , TITLE d2', where each d is that row's
                        // direction or empty.
                        if (oDsInput.Tables["INPUT_SORT_ORDER"].Rows[i]["FIELD_NAME"].ToString().Length > 0
                            && oDsInput.Tables["INPUT_FILTER_FIELDS"].Select("FIELD_NAME = '" +
                                oTools.CompileSQL(
                                    oDsInput.Tables["INPUT_SORT_ORDER"].Rows[i]["FIELD_NAME"].ToString()) + "'").Length != 0)
                        {
                            if (sOrderBy.Length > 0)
                            {
                                sOrderBy = sOrderBy + " , " + oDsInput.Tables["INPUT_SORT_ORDER"].Rows[i]["FIELD_NAME"].ToString() + " " + sSortDirection;
                            }
                            else
                            {
                                sOrderBy = sOrderBy + " " + oDsInput.Tables["INPUT_SORT_ORDER"].Rows[i]["FIELD_NAME"].ToString() + " " + sSortDirection;
                            }
                        }
                    }
                }

                // When no sort field survives, each object falls back to its key column and makes
                // sure it is selected. Contains is a substring test, so 'IDOC_ID AS ITEM_ID'
                // already counts as holding IDOC_ID and nothing is appended.
                if (sOrderBy.Length == 0)
                {
                    if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Document)
                    {
                        if (eEffectiveSearchType == Wrench_Shared.CEnumerator.Search.SearchType.Association)
                        {
                            // Association searches sort by DOC_ID_ASSO. It is appended to the
                            // select list if absent, since the first-phase key is IDOC_ID.
                            sOrderBy = "DOC_ID_ASSO";
                            if (!sSelectFields.Contains("DOC_ID_ASSO"))
                            {
                                sSelectFields += ", DOC_ID_ASSO";
                            }
                        }
                        else
                        {
                            sOrderBy = "IDOC_ID";
                            if (!sSelectFields.Contains("IDOC_ID"))
                            {
                                sSelectFields += ", IDOC_ID";
                            }
                        }
                    }
                    else if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Order)
                    {
                        if (eSearchType == Wrench_Shared.CEnumerator.Search.SearchType.Direct)
                        {
                            sOrderBy = "ORDER_ID";
                            if (!sSelectFields.Contains("ORDER_ID"))
                            {
                                sSelectFields += ", ORDER_ID";
                            }
                        }
                        else if (eSearchType == Wrench_Shared.CEnumerator.Search.SearchType.AuditTrail)
                        {
                            // Order audit searches sort by LOG_TIME. An empty select list gets it
                            // without a leading comma.
                            sOrderBy = "LOG_TIME";
                            if (!sSelectFields.Contains("LOG_TIME"))
                            {
                                if (sSelectFields.Length > 0)
                                {
                                    sSelectFields += ", LOG_TIME";
                                }
                                else
                                {
                                    sSelectFields += " LOG_TIME";
                                }
                            }
                        }
                    }
                    else if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Transmittal)
                    {
                        sOrderBy = "TRANS_ID";
                        if (!sSelectFields.Contains("TRANS_ID"))
                        {
                            sSelectFields += ", TRANS_ID";
                        }
                    }
                    else if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Submittal)
                    {
                        sOrderBy = "SUBMITTAL_ID";
                        if (!sSelectFields.Contains("SUBMITTAL_ID"))
                        {
                            sSelectFields += ", SUBMITTAL_ID";
                        }
                    }
                    else if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Task)
                    {
                        sOrderBy = "TASK_ID";
                        if (!sSelectFields.Contains("TASK_ID"))
                        {
                            sSelectFields += ", TASK_ID";
                        }
                    }
                    else if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.TaskList)
                    {
                        sOrderBy = "TL_ID";
                        if (!sSelectFields.Contains("TL_ID"))
                        {
                            sSelectFields += ", TL_ID";
                        }
                    }
                    else if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Package)
                    {
                        sOrderBy = "PACKAGE_ID";
                        if (!sSelectFields.Contains("PACKAGE_ID"))
                        {
                            sSelectFields += ", PACKAGE_ID";
                        }
                    }
                    else if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Meeting)
                    {
                        sOrderBy = "MEETING_ID";
                        if (!sSelectFields.Contains("MEETING_ID"))
                        {
                            sSelectFields += ", MEETING_ID";
                        }
                    }
                    else if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Minutes)
                    {
                        sOrderBy = "MINUTES_ID";
                        if (!sSelectFields.Contains("MINUTES_ID"))
                        {
                            sSelectFields += ", MINUTES_ID";
                        }
                    }
                    else if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.File)
                    {
                        sOrderBy = "FILE_ID";
                        if (!sSelectFields.Contains("FILE_ID"))
                        {
                            sSelectFields += ", FILE_ID";
                        }
                    }
                    else if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.RFI)
                    {
                        sOrderBy = "RFI_ID";
                        if (!sSelectFields.Contains("RFI_ID"))
                        {
                            sSelectFields += ", RFI_ID";
                        }
                    }
                    else if ((int)eObjectType == -2)
                    {
                        // Objects with type -2 sort by OBJECT_TYPE and then OBJECT_ID, and both
                        // columns are made sure to be selected.
                        sOrderBy = "OBJECT_TYPE,OBJECT_ID";
                        if (!sSelectFields.Contains("OBJECT_ID"))
                        {
                            sSelectFields += ", OBJECT_ID";
                        }
                        if (!sSelectFields.Contains("OBJECT_TYPE"))
                        {
                            sSelectFields += ", OBJECT_TYPE";
                        }
                    }
                    else if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Project)
                    {
                        // Project and risk register searches set a default sort only for
                        // AuditTrail. Their other search types leave sOrderBy empty.
                        if (eSearchType == Wrench_Shared.CEnumerator.Search.SearchType.AuditTrail)
                        {
                            sOrderBy = "OPERATION_TYPE";
                            if (!sSelectFields.Contains("OPERATION_TYPE"))
                            {
                                sSelectFields += ", OPERATION_TYPE";
                            }
                        }
                    }
                    else if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.RiskRegister)
                    {
                        if (eSearchType == Wrench_Shared.CEnumerator.Search.SearchType.AuditTrail)
                        {
                            sOrderBy = "OPERATION_TYPE";
                            if (!sSelectFields.Contains("OPERATION_TYPE"))
                            {
                                sSelectFields += ", OPERATION_TYPE";
                            }
                        }
                    }
                    else if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Risk)
                    {
                        if (eSearchType == Wrench_Shared.CEnumerator.Search.SearchType.Direct)
                        {
                            sOrderBy = "RISK_ID";
                            if (!sSelectFields.Contains("RISK_ID"))
                            {
                                sSelectFields += ", RISK_ID";
                            }
                        }
                        else if (eSearchType == Wrench_Shared.CEnumerator.Search.SearchType.AuditTrail)
                        {
                            sOrderBy = "OPERATION_TYPE";
                            if (!sSelectFields.Contains("OPERATION_TYPE"))
                            {
                                sSelectFields += ", OPERATION_TYPE";
                            }
                        }
                    }
                }

                // Paging values are read again here, without the 1000 default used for content
                // search. Unparsable text gives 0 for either value.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROW_COUNT"].ToString(), out iRowCount);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PAGE_NUMBER"].ToString(), out iPageNumber);

                // Direct order, transmittal and task searches end up with ORDER_ID and
                // ORDER_VIEW_ALL_RESOURCES in the select list. For an order search, 'ORDER_ID AS
                // ITEM_ID' already matches the substring test, so only the second column is
                // appended.
                if ((eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Order
                        || eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Transmittal
                        || eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Task)
                    && eSearchType == Wrench_Shared.CEnumerator.Search.SearchType.Direct)
                {
                    if (!sSelectFields.Contains("ORDER_ID"))
                    {
                        sSelectFields += ", ORDER_ID";
                    }
                    if (!sSelectFields.Contains("ORDER_VIEW_ALL_RESOURCES"))
                    {
                        sSelectFields += ", ORDER_VIEW_ALL_RESOURCES";
                    }
                }

                // Only document searches pass a keyword, taken from the first keyword row's VALUE.
                // Other objects pass an empty string.
                if (eObjectType == Wrench_Shared.CEnumerator.Search.SearchableObject.Document && oDsInput.Tables["INPUT_KEYWORD_SERACH_CRITERIA_DETAILS"].Rows.Count > 0)
                {
                    sKeyword = oDsInput.Tables["INPUT_KEYWORD_SERACH_CRITERIA_DETAILS"].Rows[0]["VALUE"].ToString();
                }

                // MakeQueryCreation combines all pieces with paging and the effective search type
                // into the main query and the count query. It overwrites sSql, which until now
                // held scratch SQL text.
                if (MakeQueryCreation(eEffectiveSearchType, eObjectType, iRowCount, iPageNumber, sExtraFields, sJoins, sWhere, sOrderBy, sSelectFields, sKeyword, bPersonalFolderJoined, ref sSql, ref sCountSql) == Wrench_Shared.CEnumerator.ReturnCode.Failure)
                {
                    return eReturnCode;
                }

                // The result mode chooses which query or queries run. In ResultsAndCount mode the
                // main query is added before the count query, and the table naming below depends
                // on that order.
                oQueries = new List<string>();
                if (eSearchResultMode == Wrench_Shared.CEnumerator.Search.SearchResultMode.Results)
                {
                    oQueries.Add(sSql);
                }
                else if (eSearchResultMode == Wrench_Shared.CEnumerator.Search.SearchResultMode.Count)
                {
                    oQueries.Add(sCountSql);
                }
                else if (eSearchResultMode == Wrench_Shared.CEnumerator.Search.SearchResultMode.ResultsAndCount)
                {
                    oQueries.Add(sSql);
                    oQueries.Add(sCountSql);
                }
                // A mode outside the three leaves the list empty, so no query runs,
                // oDsSearchResults keeps the caller's value, and the method still reports Success.
                if (oQueries != null && oQueries.Count > 0)
                {
                    oDsSearchResults = new DataSet();
                    // All chosen queries go in one GetData call. The returned tables are renamed
                    // by position: Tables[0] gets the name of the first query added and Tables[1]
                    // the second.
                    oDsSearchResults = oCDBManager.GetData(oQueries, bAllowDirtyReads);
                    if (eSearchResultMode == Wrench_Shared.CEnumerator.Search.SearchResultMode.Results)
                    {
                        oDsSearchResults.Tables[0].TableName = "SEARCH_RESULT";
                    }
                    else if (eSearchResultMode == Wrench_Shared.CEnumerator.Search.SearchResultMode.Count)
                    {
                        oDsSearchResults.Tables[0].TableName = "SEARCH_COUNT";
                    }
                    else if (eSearchResultMode == Wrench_Shared.CEnumerator.Search.SearchResultMode.ResultsAndCount)
                    {
                        oDsSearchResults.Tables[0].TableName = "SEARCH_RESULT";
                        oDsSearchResults.Tables[1].TableName = "SEARCH_COUNT";
                    }
                }
                // Reached only when every phase and the query run finished without an early return
                // or exception.
                eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // Any exception in the try, including one from a missing input table, is reported
                // as Search message 1 with the exception text as its parameter. The method then
                // returns Failure.
                oMsgParams = new List<string>();
                oMsgParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Search, 1, oMsgParams, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failure, null);
            }
            finally
            {
                // Runs on every exit path, so the End diagnosis matches the Start call. The helper
                // and collection references are then released.
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.End);
                oQueries = null;
                oPersonalFolderJoins = null;
                oParams = null;
                oMsgParams = null;
                oDsCriteria = null;
                oDtCriteria = null;
                oCDBManager = null;
                oTools = null;
                oDsCustFields = null;
                oDiagnostics = null;
                dsUserDetails = null;
                oDsLovCriteria = null;
            }
            // Success only if the try completed; otherwise this is the initial Failure.
            return eReturnCode;
        }
    }
}
