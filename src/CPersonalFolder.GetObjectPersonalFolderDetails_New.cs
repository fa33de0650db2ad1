/*
 * Builds and runs the batch of queries that lists the items of one personal folder and returns the
 * result in oDsExplorer. The folder row is read first for its type, view mode, sub-type and rule
 * text. Configuration reads then set the character-field list, area-level grouping columns, origin
 * and project restrictions and WBS ordering. These fill an ordered positional parameter list that
 * selects a SQL template per folder type and yields a main query and a count query. Those are
 * wrapped for default ordering, paging, a temporary table or grouped counts, tag-substituted and
 * run in one GetData call. A failed run that used the caller's filter, sort or field list is
 * retried once without them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_SQLBank;
using Wrench_DataContract;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_FileManager;
using static Wrench_Shared.CEnumerator;
using PersonalFolderMessages = Wrench_Shared.CEnumerator.PersonalFolder.PersonalFolderMessages;

namespace PelvaNix
{
  public partial class CPersonalFolder
  {
    /// <summary>
    /// Returns CODE_VALID only when the final batch runs and yields at least one table; every other
    /// exit adds a message to moBaton.Messages and returns UNDEFINED_ERROR. iRowCount above zero
    /// limits rows, iPageNumber above zero turns on paging, and bGetCount appends a total-count
    /// query. sFieldList narrows the returned columns. sCountGroupFields replaces the plain count
    /// with per-group counts. An empty sOrderByFields gets a default that depends on the folder
    /// type.
    /// </summary>
    public CEnumerator.ReturnCode GetObjectPersonalFolderDetails_New(int iFolderID, string sFilterCondition, int iRowCount, int iPageNumber, 
      bool bGetCount, string sFieldList, List<string> sCountGroupFields, ref DataSet oDsExplorer, string sOrderByFields = "", bool bAllowDirtyReads = true)
    {
      // Single quotes in any SQL text passed as a parameter into another template are swapped for
      // this marker, so the embedded text carries no raw quote into the outer template.
      const string sQUOTE_HOLDER = "*_NCS_SINGLE_QUOTES_*";
      // The start and end markers wrap a live-criteria name to form a tag inside query text; the
      // tags are replaced with real values just before execution.
      const string sTAG_START = "_#WRENCH_TAG_START#_";
      const string sTAG_END = "_#WRENCH_TAG_END#_";
      // Joins the two halves of a task-folder query and of its count query; the line break and
      // padding are part of the generated text.
      const string sUNION_ALL = "UNION ALL \r\n                                                    ";

      CDiagnostics oDiag = new CDiagnostics(ref moBaton);
      CTools oTools = new CTools(ref moBaton);

      // Set to CODE_VALID only as the last step of the try block, so every early return and every
      // caught exception hands back UNDEFINED_ERROR.
      CEnumerator.ReturnCode iExit = CEnumerator.ReturnCode.UNDEFINED_ERROR;
      CDBManager oDB = null;
      DataSet oDsBookmark = null;
      DataSet oDSResultSetCount = null;
      DataSet oOriginIdDS = null;
      DataSet oDSUserOriginData = null;
      DataSet oCustomLabelDS = null;
      List<string> sMsgParams = null;
      List<string> sParams = null;
      List<string> sParamsCount = null;
      List<string> sParams2 = null;
      List<string> sFolderNames = new List<string>();
      string sRowCount = string.Empty;
      string sSQL = string.Empty;
      string sExplorerCountSQL = string.Empty;
      string sCharList = string.Empty;
      string sBookmarkName = string.Empty;
      // The -1 defaults mean "not read yet". int.TryParse sets its output to 0 when parsing fails,
      // so an unparsable column turns these into 0, not -1.
      int iFolderType = -1;
      int iViewsMode = -1;
      int iSystemViewsMode = -1;
      int iImplicitDocsVisibility = -1;
      int iSubFolderType = -1;
      // Holds SYS_CRITERIA_ID; -1 means the folder has no system criteria, and a stored 0 is
      // normalised to -1 below.
      int iCustomSecurityOrderId = -1;
      int iDispCustLovDesc = -1;
      int iMaxLevel = -1;
      int iConfigDocID = -1;
      int iCode = -1;
      int iCustomConfigID = -1;
      string sRuleInternal = string.Empty;
      string sNoRecordsCriteria = string.Empty;
      string sChoice = string.Empty;
      string sGroupBy = string.Empty;
      string sUserOriginCode = string.Empty;
      // Keeps the caller's sort before the defaults below overwrite sOrderByFields; the retry path
      // uses it to decide whether the sort clause must be stripped.
      string sOriginalOrderBy = sOrderByFields;
      string sConfigRestOriginDocs = string.Empty;
      bool bIsRecsSelWithOrderBy = false;
      string sUserOriginCodes = string.Empty;
      string sOrigin = string.Empty;
      int iOriginId = -1;

      // Each tag is the text of the live-criteria member placed between the start and end markers,
      // and the same text is searched for when values are substituted.
      string LOGIN_NAME_REPLACE_TAG = sTAG_START + CEnumerator.PersonalFolder.LiveCriteria.LOGIN_NAME.ToString() + sTAG_END;
      string CURRENT_DATE_REPLACE_TAG = sTAG_START + CEnumerator.PersonalFolder.LiveCriteria.CURRENT_DATE.ToString() + sTAG_END;
      // Read once so every query in the batch gets the same timestamp for the current-date tag.
      string sCurrentDate = oTools.GetDate(CEnumerator.TimeAccuracy.SECONDS, false, CEnumerator.Utilities.CustomDateFormat.DEFAULT);
      CUtility oUtiltity = new CUtility(ref moBaton);

      CWorkBreakdownStructure oWbs = new CWorkBreakdownStructure(ref moBaton);

      string sTempTableName = string.Empty;
      string sTempTableDrop = string.Empty;
      string sUnionSQL = string.Empty;
      string sTaskDelaySQL = string.Empty;
      List<string> sTaskParams = null;
      List<string> sWbsParams = null;
      string sWbsConfig = string.Empty;
      int iWbsConfig = 0;
      int iRestrictDocVisiblityToUserConfigFlag = 0;
      string sRestOriginDocs = string.Empty;
      string sEnable_project_security_config = string.Empty;
      string sGroupFields = string.Empty;
      string sExplorerCountGroupFieldsSQL = string.Empty;
      List<string> sProjectParams = null;
      string sProjectSecuritySQL = string.Empty;
      string sDBFieldNames = string.Empty;
      string sFieldsList = string.Empty;
      string sTempFolderField = string.Empty;
      string sTempFieldList = string.Empty;
      string[] oFields = null;
      string sProjectSecurity = string.Empty;
      string sOrderByField = string.Empty;

      try
      {
        // Pairs with the AfterClass call in the finally block, which runs on every exit, including
        // early returns.
        oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeforeClass);
        oDB = new CDBManager(ref moBaton);

        // IDs from -8 upward pass this check, so -8 is accepted and -9 is rejected with
        // INVALID_FOLDER_ID.
        if (iFolderID < -8)
        {
          moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDERS, (int)PersonalFolderMessages.INVALID_FOLDER_ID, null, 1), "", -1, -1, "", (int)CEnumerator.MessageClass.BUSINESS_ERROR, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.UNDEFINED_ERROR, null);
          return iExit;
        }

        //Get all Bookmark/Custom/System Folders Details
        if (iRowCount > 0)
        {
          // The " TOP n" text is only handed to GetCustomPersonalFolderSQL; the other paths pass
          // iRowCount to the CSQLManager helpers instead.
          sRowCount = " TOP " + iRowCount.ToString();
        }

        sParams = new List<string>();
        sParams.Add(iFolderID.ToString());
        // Loads the folder's own row; if no SQL text comes back, the whole block is skipped and
        // the folder type stays -1.
        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.CONFIG_USER, (int)ConfigUserSQL.GET_OBJECT_PERSONAL_FOLDER_DETAILS_NEW, sParams);

        if (sSQL.Length > 0)
        {
          oDsBookmark = new DataSet();
          oDsBookmark = oDB.GetData(sSQL, false);
          // A folder with no row cannot be classified, so the method stops with GRID_NO_RECS.
          if (oDsBookmark == null || oDsBookmark.Tables.Count == 0 || oDsBookmark.Tables[0].Rows.Count == 0)
          {
            //Raise No Records Found error and exit
            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDERS, (int)PersonalFolderMessages.GRID_NO_RECS, null, 1), "", -1, -1, "", (int)CEnumerator.MessageClass.BUSINESS_ERROR, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.UNDEFINED_ERROR, null);
            return iExit;
          }

          // A non-numeric OBJECT_TYPE makes TryParse yield 0, which then follows the type-0 paths.
          int.TryParse(oDsBookmark.Tables[0].Rows[0]["OBJECT_TYPE"].ToString(), out iFolderType);
          int.TryParse(oDsBookmark.Tables[0].Rows[0]["VIEW_MODE"].ToString(), out iViewsMode);
          sBookmarkName = oDsBookmark.Tables[0].Rows[0]["FOLDER_NAME"].ToString();

          sRuleInternal = oDsBookmark.Tables[0].Rows[0]["RULE_INTERNAL"].ToString();
          // Quotes are masked, then the rule is wrapped in parentheses so it stays one condition
          // when the template joins it with other terms; for example, A='x' becomes
          // (A=*_NCS_SINGLE_QUOTES_*x*_NCS_SINGLE_QUOTES_*).
          sRuleInternal = sRuleInternal.Replace(@"'", sQUOTE_HOLDER);

          if (sRuleInternal.Length > 0)
          {
            sRuleInternal = "(" + sRuleInternal + ")";
          }
          int.TryParse(oDsBookmark.Tables[0].Rows[0]["OBJECT_SUB_TYPE"].ToString(), out iSubFolderType);

          // An empty or null SYS_CRITERIA_ID leaves the -1 default; a parsed 0 is also turned into
          // -1, so only non-zero IDs select the custom-criteria query path.
          if (oDsBookmark.Tables[0].Rows[0]["SYS_CRITERIA_ID"] != DBNull.Value && oDsBookmark.Tables[0].Rows[0]["SYS_CRITERIA_ID"].ToString().Length > 0)
          {
            int.TryParse(oDsBookmark.Tables[0].Rows[0]["SYS_CRITERIA_ID"].ToString(), out iCustomSecurityOrderId);
            if (iCustomSecurityOrderId == 0)
            {
              iCustomSecurityOrderId = -1;
            }
          }

          if (oDsBookmark.Tables[0].Rows[0]["CUST_CRITERIA_ID"] != DBNull.Value && oDsBookmark.Tables[0].Rows[0]["CUST_CRITERIA_ID"].ToString().Length > 0)
          {
            // A positive custom criteria ID replaces the folder's rule with CUST_CRITERIA_INTERNAL
            // from PERSONAL_FOLDER_CUSTOM_CRITERIA, which is masked and wrapped the same way.
            int.TryParse(oDsBookmark.Tables[0].Rows[0]["CUST_CRITERIA_ID"].ToString(), out iCustomConfigID);
            if (iCustomConfigID > 0)
            {
              oCustomLabelDS = new DataSet();
              CSQLManager.MakeParm(ref oCustomLabelDS, "CUST_CRITERIA_ID", CEnumerator.DBManager.DataTypes.NUMBER, iCustomConfigID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
              oDB.GetFieldValue("PERSONAL_FOLDER_CUSTOM_CRITERIA", "CUST_CRITERIA_INTERNAL", ref sRuleInternal, oCustomLabelDS);
              sRuleInternal = sRuleInternal.Replace(@"'", sQUOTE_HOLDER);
              if (sRuleInternal.Length > 0)
              {
                sRuleInternal = "(" + sRuleInternal + ")";
              }
            }
          }
        }

        sParams = new List<string>();
        sParams2 = new List<string>();
        sSQL = string.Empty;
        // Selects the type whose character list is loaded: type 6 reads the list for 5, type 19
        // reads it for 0, and every other type reads its own.
        if (iFolderType == 6)
        {
          sParams.Add("5");
        }
        else if (iFolderType == 19)
        {
          sParams.Add("0");
        }
        else
        {
          sParams.Add(iFolderType.ToString());
        }

        // A failed read of DISP_CUST_LOV_DESC is thrown and reaches the outer catch, which reports
        // DB_SEL_FLDR_DET.
        if (oDB.GetFieldValue("SYS_CONFIG", "DISP_CUST_LOV_DESC", ref iDispCustLovDesc, null) == CEnumerator.ReturnCode.UNDEFINED_ERROR)
        {
          throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDERS, (int)PersonalFolderMessages.SQL_VALIDATION, null, 1));
        }

        // sParams2 collects a batch whose result tables follow its order: table 0 is the character
        // list, table 1 is the user row, and table 2 is either the live-config row (type 0) or a
        // second character list (type 13 with criteria). The two cases never both apply.
        sParams2.Add(CSQLManager.GetSQL(CEnumerator.Modules.CODE_TABLE, (int)CodeTableSQL.CT_SEL_CHAR_LIST, sParams)); //0
        // The list is cleared and reused, so the first template has already read its value.
        sParams.Clear();
        sParams.Add(moBaton.msLoginName);
        sParams2.Add(CSQLManager.GetSQL(CEnumerator.Modules.CONFIG_USER, (int)ConfigUserSQL.GET_SEL_USERS, sParams)); //1
        if (iFolderType == 0)
        {
          sParams = new List<string>();
          sParams.Add("GD");
          sParams.Add("0");
          sParams2.Add(CSQLManager.GetSQL(CEnumerator.Modules.APP_FEATURES, (int)AppFeatureSQL.GET_CONFIG_FROM_IS_LIVE, sParams));
        }

        if (iCustomSecurityOrderId != -1 && iFolderType == 13)
        {
          sParams = new List<string>();
          sParams.Add("0");
          sParams2.Add(CSQLManager.GetSQL(CEnumerator.Modules.CODE_TABLE, (int)CodeTableSQL.CT_SEL_CHAR_LIST, sParams));
        }

        if (sParams2.Count > 0)
        {
          oDSResultSetCount = new DataSet();
          // Runs the whole batch at once; a missing table simply skips the matching block below.
          oDSResultSetCount = oDB.GetData(sParams2, false);
          if (oDSResultSetCount != null && oDSResultSetCount.Tables.Count > 0 && oDSResultSetCount.Tables[0].Rows.Count > 0)
          {
            // A non-empty list gets a leading comma so it can follow other select columns; "C1,C2"
            // becomes ",C1,C2".
            sCharList = oDSResultSetCount.Tables[0].Rows[0]["CHAR_LIST"].ToString();
            if (sCharList.Length > 0)
            {
              sCharList = sCharList.Replace(@"'", sQUOTE_HOLDER);
              sCharList = "," + sCharList;
            }
          }
          if (oDSResultSetCount != null && oDSResultSetCount.Tables.Count > 1 && oDSResultSetCount.Tables[1].Rows.Count > 0)
          {
            // Project-security mode and independent-document visibility come from the user row;
            // unparsable values become 0.
            int.TryParse(oDSResultSetCount.Tables[1].Rows[0]["ENABLE_PROJ_SECURITY"].ToString(), out iSystemViewsMode);
            int.TryParse(oDSResultSetCount.Tables[1].Rows[0]["SHOW_PROJ_INDEPENDENT_DOCS"].ToString(), out iImplicitDocsVisibility); 
          }

          // For type 13, the extra character list is appended after any first list, and it gets
          // the leading comma itself when the first list is empty.
          if (iFolderType == 13 && oDSResultSetCount != null && oDSResultSetCount.Tables.Count > 2 && oDSResultSetCount.Tables[2].Rows.Count > 0)
          {
            string sCodeConCat = oDSResultSetCount.Tables[2].Rows[0]["CHAR_LIST"].ToString();
            if (sCodeConCat.Length > 0)
            {
              sCodeConCat = sCodeConCat.Replace(@"'", sQUOTE_HOLDER);
              if (sCharList.Length > 0)
              {
                sCharList = sCharList + "," + sCodeConCat;
              }
              else
              {
                sCharList = "," + sCodeConCat;
              }
            }
          }

          // Only type 0 can reach this point with a third table, so sChoice is the LEVEL of its
          // live-config row.
          if (iFolderType != 13 && oDSResultSetCount != null && oDSResultSetCount.Tables.Count > 2 && oDSResultSetCount.Tables[2].Rows.Count > 0)
          {
            sChoice = oDSResultSetCount.Tables[2].Rows[0]["LEVEL"].ToString();
          }
        }

        if (iFolderType == 1)
        {
          // Type 1 builds two columns per area level, with the OAC alias, from level 0 up to
          // MAX_LEVEL inclusive.
          sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDERS, (int)PersonalFolderSQL.PF_GET_MAX_LEVEL, null);
          oOriginIdDS = new DataSet();
          oOriginIdDS = oDB.GetData(sSQL, false);
          if (oOriginIdDS.Tables[0].Rows.Count > 0)
          {
            int.TryParse(oOriginIdDS.Tables[0].Rows[0]["MAX_LEVEL"].ToString(), out iMaxLevel);
            for (int iCurrentLevel = 0; iCurrentLevel <= iMaxLevel; iCurrentLevel++)
            {
              // For MAX_LEVEL 1 this yields ", OAC.LEVEL_0 AREA_LEVEL_0, OAC.LEVEL_DESC_0
              // AREA_DESC_LEVEL_0, OAC.LEVEL_1 AREA_LEVEL_1, OAC.LEVEL_DESC_1 AREA_DESC_LEVEL_1";
              // an unparsable MAX_LEVEL gives 0, so level 0 alone.
              sGroupBy = sGroupBy + ", OAC.LEVEL_" + iCurrentLevel + " AREA_LEVEL_" + iCurrentLevel + ", OAC.LEVEL_DESC_" + iCurrentLevel + " AREA_DESC_LEVEL_" + iCurrentLevel;
            }
          }
        }
        else if (iFolderType == 0 || (iCustomSecurityOrderId != -1 && iFolderType == 13))
        {
          // Type 0, and type 13 with system criteria, build the same level columns but under the
          // ORDER_AREA alias.
          sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDERS, (int)PersonalFolderSQL.PF_GET_MAX_LEVEL, null);

          oOriginIdDS = new DataSet();
          oOriginIdDS = oDB.GetData(sSQL, false);

          if (oOriginIdDS.Tables[0].Rows.Count > 0)
          {
            int.TryParse(oOriginIdDS.Tables[0].Rows[0]["MAX_LEVEL"].ToString(), out iMaxLevel);
            for (int iCurrentLevel = 0; iCurrentLevel <= iMaxLevel; iCurrentLevel++)
            {
              sGroupBy = sGroupBy + ", ORDER_AREA.LEVEL_" + iCurrentLevel + " AREA_LEVEL_" + iCurrentLevel + ", ORDER_AREA.LEVEL_DESC_" + iCurrentLevel + " AREA_DESC_LEVEL_" + iCurrentLevel;
            }
          }
        }

        if (sFilterCondition.Length > 0)
        {
          // The caller's filter becomes " AND  ( filter ) ", so it can be appended after an
          // existing condition.
          sFilterCondition = " AND " + " ( " + sFilterCondition + " ) " ;
        }

        // From here sParams2 holds the final statements whose result tables fill oDsExplorer.
        sParams2.Clear();

        // The name is unique per folder and user; folder 42 for user 7 gives [#TEMP_42_7], a SQL
        // Server local temporary table.
        sTempTableName = "[#TEMP_" + iFolderID.ToString() + "_" + moBaton.iUserId.ToString() + "]";

        // For type 0 with sub-type 0 or -1, requested fields named CHAR_…_000 are split from the
        // rest. "TITLE,CHAR_12_000,STATUS" gives sDBFieldNames "CHAR_12_000" and sFieldsList
        // "TITLE,STATUS". Split does not trim, so a name with a leading space is not matched.
        if (sFieldList.Length > 0 && iFolderType == 0)
        {
          if (iSubFolderType == 0 || iSubFolderType == -1)
          {
            oFields = sFieldList.Split(',');

            for (int iFieldCount = 0; oFields.Length > iFieldCount; iFieldCount++)
            {
              if (oFields[iFieldCount].StartsWith("CHAR_") && oFields[iFieldCount].EndsWith("_000"))
              {
                if (sDBFieldNames.Length == 0)
                {
                  sDBFieldNames = "" + oFields[iFieldCount];
                }
                else
                {
                  sDBFieldNames = sDBFieldNames + "," + oFields[iFieldCount];
                }
              }
              else
              {
                if (sFieldsList.Length == 0)
                {
                  sFieldsList = "" + oFields[iFieldCount];
                }
                else
                {
                  sFieldsList = sFieldsList + "," + oFields[iFieldCount];
                }
              }
            }

            if (sDBFieldNames.Length > 0)
            {
              // The character columns are later read by joining the temp table to
              // CUSTOM_DOC_CHAR_DETAILS on ITEM_ID, not from the main query.
              sTempFolderField = sTempTableName + " LEFT JOIN CUSTOM_DOC_CHAR_DETAILS CDCD ON CDCD.OBJECT_ID = " + sTempTableName + ".ITEM_ID";
              sTempFieldList = sTempTableName + ".*," + sDBFieldNames;
            }
          }
        }

        // The drop runs before SELECT … INTO, which fails in SQL Server when the target table
        // already exists.
        sTempTableDrop = "IF OBJECT_ID('TEMPDB.." + sTempTableName + "') IS NOT NULL DROP TABLE " + sTempTableName + ";\n";

        //ISSUE_FIX_219- if user belongs to restricted origin, then have only origin wise documents associated
        oUtiltity.GetUserOrigin(moBaton.msLoginName, ref iOriginId, ref sOrigin, ref sUserOriginCodes);

        // Origin and project restrictions are built only for type 0. A failed read of
        // RESTRICT_ORIGIN_WISE_DOC_ACCESS ends the method with DOC_SET_CONFIG_INVALID.
        if (iFolderType == 0)
        {
          //Check conditions.
          if (oDB.GetFieldValue("CONFIG_DOC", "RESTRICT_ORIGIN_WISE_DOC_ACCESS", ref iConfigDocID, null) != CEnumerator.ReturnCode.CODE_VALID)
          {
            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDERS, (int)PersonalFolderMessages.DOC_SET_CONFIG_INVALID, null, 1), "", -1, -1, "", (int)CEnumerator.MessageClass.BUSINESS_ERROR, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.UNDEFINED_ERROR, null);
            return iExit;
          }
          if (iConfigDocID == 1)
          {
            sParams = new List<string>();
            sParams.Add(moBaton.msLoginName);

            oDSUserOriginData = new DataSet();
            // The user query is cut down to DISPLN_CODE and ORIGIN_CODE; no user row ends the
            // method with USER_NO_RECS.
            oDSUserOriginData = oDB.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.CONFIG_USER, (int)ConfigUserSQL.GET_SEL_USERS, sParams), "DISPLN_CODE,ORIGIN_CODE"), false);

            if (oDSUserOriginData == null || oDSUserOriginData.Tables.Count <= 0 || oDSUserOriginData.Tables[0].Rows.Count <= 0)
            {
              moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDERS, (int)PersonalFolderMessages.USER_NO_RECS, null, 1), "", -1, -1, "", (int)CEnumerator.MessageClass.BUSINESS_ERROR, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.UNDEFINED_ERROR, null);
              return iExit;
            }

            sUserOriginCode = oDSUserOriginData.Tables[0].Rows[0]["ORIGIN_CODE"].ToString().Trim();

            switch (sUserOriginCode)
            {
              case "I":
                iCode = 3;
                break;
              case "V":
                iCode = 1;
                break;
              case "C":
                iCode = 0;
                break;
              case "O":
                iCode = 2;
                break;
            }

            // Only code 3 skips the restriction; for all others the discipline code and iCode fill
            // the restricted-origin document query.
            if (iCode != 3)
            {
              //ISSUE_FIX_219- if user belongs to restricted origin, then have only origin wise documents associated
              sParams = new List<string>() { oDSUserOriginData.Tables[0].Rows[0]["DISPLN_CODE"].ToString(), iCode.ToString() };
              sConfigRestOriginDocs = CSQLManager.GetSQL(CEnumerator.Modules.SYSTEM, (int)SystemSQL.DOC_SET_BY_USERS_WITH_RESTRICTED_ORIGINS, sParams);
            }
          }

          // A failed read is treated as 0, so visibility is not limited to the user's projects.
          if (oDB.GetFieldValue("SYS_CONFIG", "RESTRICT_DOC_VISIBLITY_TO_USER", ref iRestrictDocVisiblityToUserConfigFlag, null) != CEnumerator.ReturnCode.CODE_VALID)
          {
            iRestrictDocVisiblityToUserConfigFlag = 0;
          }

          //if the system configuration to display projects based on the logged in user is enabled then
          //restrict users to view documents related to projects assigned to them
          if (iRestrictDocVisiblityToUserConfigFlag == 1)
          {
            // With project security on, a where-clause on DOC_INFO.ORDER_ID for this user is
            // embedded in the users-projects query; otherwise an empty string fills that slot.
            if (iSystemViewsMode == 1)
            {
              sParams = new List<string>();
              sParams.Add("DOC_INFO.ORDER_ID");
              sParams.Add(moBaton.msLoginName);
              sEnable_project_security_config = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, (int)UtilitiesSQL.PROJECTS_SECURITY_WHERE_QUERY, sParams);
              sEnable_project_security_config = sEnable_project_security_config.Replace("'", sQUOTE_HOLDER);
            }
            sParams = new List<string>();
            sParams.Add(moBaton.msLoginName);
            sParams.Add(sEnable_project_security_config);
            sRestOriginDocs = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, (int)UtilitiesSQL.USERS_PROJECTS, sParams);
            sRestOriginDocs = sRestOriginDocs.Replace("'", sQUOTE_HOLDER);
          }
        }

        if (iFolderType == 1)
        {
          // The return code is not checked; display styles other than 0 and 1 fall back to
          // task-code ordering.
          oDB.GetFieldValue("CONFIG_WBS", "WBS_LEVEL_DISPLAY_STYLE", ref iWbsConfig, null);

          sParams = new List<string>();
          sParams.Add("WD.");

          switch (iWbsConfig)
          {
            case 0:
              //Task code
              sWbsConfig = CSQLManager.GetSQL(CEnumerator.Modules.WBS, (int)WbsSQL.GET_WBS_ORDER_BY_TASK_CODE, sParams);
              break;
            case 1:
              //Task name
              sWbsConfig = CSQLManager.GetSQL(CEnumerator.Modules.WBS, (int)WbsSQL.GET_WBS_ORDER_BY_TASK_NAME, sParams);
              break;
            default:
              sWbsConfig = CSQLManager.GetSQL(CEnumerator.Modules.WBS, (int)WbsSQL.GET_WBS_ORDER_BY_TASK_CODE, sParams);
              break;
          }
        }

        // sParams is positional, and the chosen template reads each value by its index. Entries
        // added below in this order are: extra select columns, folder ID (except type 24), rule or
        // no-rows clause, login or folder ID, then sub-type values. Changing a branch shifts every
        // later index.
        sParams = new List<string>();
        // " 1=0 " is a condition no row meets, used to make a part of the query return nothing.
        sNoRecordsCriteria = " 1=0 ";
        // The first entry holds the extra select columns. Split character fields are used when not
        // paging (paging reads them from the temp-table join instead); otherwise group columns
        // alone apply if a field list was given, or the character list followed by group columns.
        if (sDBFieldNames.Length > 0 && iPageNumber <= 0)
        {
          sParams.Add("," + sDBFieldNames + sGroupBy);
        }
        else if (sFieldList.Length > 0)
        {
          sParams.Add(sGroupBy);
        }
        else
        {
          sParams.Add(sCharList + sGroupBy);
        }
        // Type 24 omits the folder ID, so its later entries sit one index lower than for other
        // types.
        if (iFolderType != 24)
        {
          sParams.Add(iFolderID.ToString());
        }
        // An empty rule with no system criteria returns nothing (1=0); with system criteria it
        // matches everything (1=1), leaving the filtering to the criteria query.
        if (sRuleInternal.Length == 0 && iCustomSecurityOrderId == -1)
        {
          sRuleInternal = sNoRecordsCriteria;
        }
        else if (sRuleInternal.Length == 0 && iCustomSecurityOrderId != -1)
        {
          sRuleInternal = "1=1";
        }

        // View modes 0 and 2 apply the rule, and 1 and 3 apply the no-rows clause. Any other mode
        // adds no entry here and none in the next block.
        if (iViewsMode == 0 || iViewsMode == 2)
        {
          sParams.Add(sRuleInternal);
        }
        else if (iViewsMode == 1 || iViewsMode == 3)
        {
          sParams.Add(sNoRecordsCriteria);
        }
        // Type 39 takes the login name, type 1 takes nothing, and all other types repeat the
        // folder ID.
        if (iViewsMode >= 0 && iViewsMode <= 3)
        {
          if (iFolderType == 39)
          {
            sParams.Add(moBaton.msLoginName);
          }
          else if (iFolderType != 1)
          {
            sParams.Add(iFolderID.ToString());
          }
        }

        // Sub-type 0 or below appends one type-specific value. Type 1 appends an empty slot
        // followed by the login name.
        if (iSubFolderType <= 0)
        {
          if (iFolderType == 39)
          {
            sParams.Add(oTools.GetLanguageSpecificField("DESCRIPTION"));
          }
          else if (iFolderType == 16)
          {
            sParams.Add(moBaton.iUserId.ToString());
          }
          else if (iFolderType == 1)
          {
            sParams.Add("");
            sParams.Add(moBaton.msLoginName);
          }
          else
          {
            sParams.Add(moBaton.msLoginName);
          }
        }
        else if (iSubFolderType == 1)
        {
          // Sub-type 1 embeds the under-revision document query, followed by the login name.
          sParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDERS, (int)PersonalFolderSQL.GET_DOC_UNDER_REV_PROCESS));
          sParams.Add(moBaton.msLoginName);
        }
        else
        {
          // Every sub-type above 1 appends "4", "1" and the masked restricted-origin query.
          sParams.Add("4");
          sParams.Add("1");
          sParams.Add(sConfigRestOriginDocs.Replace("'", sQUOTE_HOLDER));
        }

        // With system criteria, GetCustomPersonalFolderSQL receives the same positional list and
        // returns the main query at index 0 and the count query at index 1. If it does not return
        // CODE_VALID, both queries stay empty.
        if (iCustomSecurityOrderId != -1 && GetCustomPersonalFolderSQL(iCustomSecurityOrderId, sRowCount, sParams, ref sFolderNames, sFilterCondition) == CEnumerator.ReturnCode.CODE_VALID)
        {
          if (sFolderNames.Count > 0)
          {
            sSQL = sFolderNames[0];
          }

          if (sFolderNames.Count > 1)
          {
            sExplorerCountSQL = sFolderNames[1];
          }
        }

        if (iCustomSecurityOrderId == -1)
        {
          if (iFolderType == 0)
          {
            // Project security applies only in mode 1; the independent-docs flag picks the
            // template, and a value other than 0 or 1 leaves the clause empty.
            if (iSystemViewsMode == 1)
            {
              sProjectParams = new List<string>();
              sProjectParams.Add(moBaton.msLoginName);
              if (iImplicitDocsVisibility == 1)
              {
                sProjectSecuritySQL = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, (int)UtilitiesSQL.PROJECTS_SECURITY_WITH_INDEPENDENT_DOCS, sProjectParams);
              }
              else if (iImplicitDocsVisibility == 0)
              {
                sProjectSecuritySQL = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, (int)UtilitiesSQL.PROJECTS_SECURITY_WITHOUT_INDEPENDENT_DOCS, sProjectParams);
              }
              sProjectSecurity = sProjectSecuritySQL.Replace("'", sQUOTE_HOLDER);
            }
            else
            {
              sProjectSecurity = "";
            }

            // Appends, in order: an empty slot, sChoice, the masked filter, restricted-origin
            // docs, the user's origin codes (blank when the origin ID is 3), users-projects docs
            // and project security.
            if (iSubFolderType <= 0)
            {
              sParams.Add(string.Empty);
              sParams.Add(sChoice);
              sParams.Add(sFilterCondition.Replace("'", sQUOTE_HOLDER));
              sParams.Add(sConfigRestOriginDocs.Replace("'", sQUOTE_HOLDER));
              if (iOriginId == 3)
              {
                sParams.Add("");
              }
              else
              {
                sParams.Add(sUserOriginCodes);
              }
              sParams.Add(sRestOriginDocs);
              sParams.Add(sProjectSecurity);
              sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDERS, (int)PersonalFolderSQL.PF_PERSONAL_FOLDER_ITEMS, sParams);
              // If CUSTOM_CHAR_MSTR holds fewer than 300 rows, the FORCESCAN table hint is removed
              // from the generated text.
              if (oDB.GetRowCount("CUSTOM_CHAR_MSTR", "CHAR_ID", null) < 300)
              {
                sSQL = sSQL.Replace("WITH (FORCESCAN)", "");
              }
              // The count list is derived from the main list. Dropping entry 0 removes the select
              // columns, entry 1 is then the rule and is masked, and two removals at index 5 drop
              // sChoice and the filter (view modes 0–3). The filter is appended to the count query
              // later instead.
              sParams.RemoveAt(0);
              sParams[1] = sParams[1].Replace("'", sQUOTE_HOLDER);
              sParams.RemoveAt(5);
              sParams.RemoveAt(5);
              sExplorerCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDERS, (int)PersonalFolderSQL.PF_PERSONAL_FOLDER_ITEMS_COUNT, sParams);
            }
            else
            {
              int iSubFolderSQL = -1;
              int iSubFolderCountSQL = -1;
              // Sub-types 1–4, 5–6, 7 and 8 each map to a main and count template pair; any other
              // sub-type leaves both queries empty.
              if (iSubFolderType >= 1 && iSubFolderType <= 4)
              {
                iSubFolderSQL = (int)PersonalFolderSQL.PF_PERSONAL_FOLDER_SUB_ITEMS;
                iSubFolderCountSQL = (int)PersonalFolderSQL.PF_PERSONAL_FOLDER_SUB_ITEMS_COUNT;
              }
              else if (iSubFolderType == 5 || iSubFolderType == 6)
              {
                iSubFolderSQL = (int)PersonalFolderSQL.PF_PERSONAL_FOLDER_SHARED_ITEMS;
                iSubFolderCountSQL = (int)PersonalFolderSQL.PF_PERSONAL_FOLDER_SHARED_ITEMS_COUNT;
              }
              else if (iSubFolderType == 7)
              {
                iSubFolderSQL = (int)PersonalFolderSQL.PF_PERSONAL_FOLDER_SENT_ITEMS;
                iSubFolderCountSQL = (int)PersonalFolderSQL.PF_PERSONAL_FOLDER_SENT_ITEMS_COUNT;
              }
              else if (iSubFolderType == 8)
              {
                iSubFolderSQL = (int)PersonalFolderSQL.PF_PERSONAL_FOLDER_DELETED_ITEMS;
                iSubFolderCountSQL = (int)PersonalFolderSQL.PF_PERSONAL_FOLDER_DELETED_ITEMS_COUNT;
              }

              if (iSubFolderSQL != -1)
              {
                // The count list again drops the select columns and masks the rule, which is now
                // at index 1.
                sParams.Add(moBaton.iUserId.ToString());
                sParams.Add(sProjectSecurity);
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDERS, iSubFolderSQL, sParams);
                sParams.RemoveAt(0);
                sParams[1] = sParams[1].Replace("'", sQUOTE_HOLDER);
                sExplorerCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDERS, iSubFolderCountSQL, sParams);
              }
            }
          }
          else if (iFolderType == 1)
          {
            // sWbsParams keeps a full copy, select columns included, before the count list is
            // trimmed; the task-delay half of the union is rebuilt from it.
            sParams.Add(sWbsConfig.Replace("'", sQUOTE_HOLDER));
            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDERS, (int)PersonalFolderSQL.PF_TASK_FOLDER_ITEMS, sParams);
            sWbsParams = new List<string>(sParams);
            sParams.RemoveAt(0);
            sParams[1] = sParams[1].Replace("'", sQUOTE_HOLDER);
            sExplorerCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDERS, (int)PersonalFolderSQL.PF_TASK_FOLDER_ITEMS_COUNT, sParams);
          }
          else
          {
            int iFolderSQL = -1;
            int iFolderCountSQL = -1;
            // Types without a case here leave both queries empty unless the custom-criteria path
            // already filled them.
            switch (iFolderType)
            {
              case 2:
                iFolderSQL = (int)PersonalFolderSQL.PF_FOLDER_TYPE_2;
                iFolderCountSQL = (int)PersonalFolderSQL.PF_FOLDER_TYPE_2_COUNT;
                break;
              case 3:
                iFolderSQL = (int)PersonalFolderSQL.PF_FOLDER_TYPE_3;
                iFolderCountSQL = (int)PersonalFolderSQL.PF_FOLDER_TYPE_3_COUNT;
                break;
              case 4:
                iFolderSQL = (int)PersonalFolderSQL.PF_FOLDER_TYPE_4;
                iFolderCountSQL = (int)PersonalFolderSQL.PF_FOLDER_TYPE_4_COUNT;
                break;
              case 5:
                iFolderSQL = (int)PersonalFolderSQL.PF_FOLDER_TYPE_5;
                iFolderCountSQL = (int)PersonalFolderSQL.PF_FOLDER_TYPE_5_COUNT;
                break;
              case 6:
                iFolderSQL = (int)PersonalFolderSQL.PF_FOLDER_TYPE_6;
                iFolderCountSQL = (int)PersonalFolderSQL.PF_FOLDER_TYPE_6_COUNT;
                break;
              case 8:
                iFolderSQL = (int)PersonalFolderSQL.PF_FOLDER_TYPE_8;
                iFolderCountSQL = (int)PersonalFolderSQL.PF_FOLDER_TYPE_8_COUNT;
                break;
              case 16:
                iFolderSQL = (int)PersonalFolderSQL.PF_FOLDER_TYPE_16;
                iFolderCountSQL = (int)PersonalFolderSQL.PF_FOLDER_TYPE_16_COUNT;
                break;
              case 19:
                iFolderSQL = (int)PersonalFolderSQL.PF_FOLDER_TYPE_19;
                iFolderCountSQL = (int)PersonalFolderSQL.PF_FOLDER_TYPE_19_COUNT;
                break;
              case 21:
                iFolderSQL = (int)PersonalFolderSQL.PF_FOLDER_TYPE_21;
                iFolderCountSQL = (int)PersonalFolderSQL.PF_FOLDER_TYPE_21_COUNT;
                break;
              case 24:
                iFolderSQL = (int)PersonalFolderSQL.PF_FOLDER_TYPE_24;
                iFolderCountSQL = (int)PersonalFolderSQL.PF_FOLDER_TYPE_24_COUNT;
                break;
              case 39:
                iFolderSQL = (int)PersonalFolderSQL.PF_FOLDER_TYPE_39;
                iFolderCountSQL = (int)PersonalFolderSQL.PF_FOLDER_TYPE_39_COUNT;
                break;
              case 73:
                iFolderSQL = (int)PersonalFolderSQL.PF_FOLDER_TYPE_73;
                iFolderCountSQL = (int)PersonalFolderSQL.PF_FOLDER_TYPE_73_COUNT;
                break;
            }

            if (iFolderSQL != -1)
            {
              // For type 16, the select columns are removed before the main query is built, so the
              // main and count templates get the same list.
              if (iFolderType == 16)
              {
                sParams.RemoveAt(0);
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDERS, iFolderSQL, sParams);
              }
              else
              {
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDERS, iFolderSQL, sParams);
                sParams.RemoveAt(0);
              }
              // The rule at index 1 is masked only for the count template, after the main query
              // has been built.
              sParams[1] = sParams[1].Replace("'", sQUOTE_HOLDER);
              sExplorerCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDERS, iFolderCountSQL, sParams);
              sSQL += sFilterCondition;
              sExplorerCountSQL += sFilterCondition;
            }
          }
        }

        // The prefixed filter is appended to the end of both queries, which relies on each query
        // ending in a condition an AND can extend.
        sSQL += sFilterCondition;
        sExplorerCountSQL += sFilterCondition;

        // For type 1 without criteria and view mode 0 or 1, the rule slot (index 2 of sWbsParams)
        // is replaced by task-delay criteria on WD.TASK_ID. That query is added by UNION ALL. In
        // mode 1 the first half returns nothing (1=0), so only delayed tasks remain.
        if (iFolderType == 1)
        {
          if (iCustomSecurityOrderId == -1)
          {
            if (iViewsMode == 0 || iViewsMode == 1)
            {
              sTaskParams = new List<string>();
              sTaskParams.Add("WD.TASK_ID");
              sTaskDelaySQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDERS, (int)PersonalFolderSQL.PF_TASK_DELAY_CRITERIA, sTaskParams);
              sWbsParams[2] = sTaskDelaySQL;
              sUnionSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDERS, (int)PersonalFolderSQL.PF_TASK_FOLDER_ITEMS, sWbsParams);
              sUnionSQL += sFilterCondition;
              sSQL = sSQL + sUNION_ALL + sUnionSQL;
              // The count half drops the select columns the same way the main count list did.
              sWbsParams.RemoveAt(0);
              sUnionSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDERS, (int)PersonalFolderSQL.PF_TASK_FOLDER_ITEMS_COUNT, sWbsParams);
              sUnionSQL += sFilterCondition;
              sExplorerCountSQL = sExplorerCountSQL + sUNION_ALL + sUnionSQL;
            }
          }
          // Outside system criteria 10 and 12, project security wraps both finished queries; each
          // is masked before being embedded with the login name.
          if (iSystemViewsMode == 1 && iCustomSecurityOrderId != 10 && iCustomSecurityOrderId != 12)
          {
            sParams = new List<string>();
            sParams.Add(sSQL.Replace("'", sQUOTE_HOLDER));
            sParams.Add(moBaton.msLoginName);
            sParamsCount = new List<string>();
            sParamsCount.Add(sExplorerCountSQL.Replace("'", sQUOTE_HOLDER));
            sParamsCount.Add(moBaton.msLoginName);
            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, (int)UtilitiesSQL.PROJECTS_SECURITY_QUERY, sParams);
            sExplorerCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, (int)UtilitiesSQL.PROJECTS_SECURITY_QUERY, sParamsCount);
          }
        }

        // Default sorts apply only when the caller gave none, and sOrderByField keeps the bare
        // column name for the field list. With a caller sort, sOrderByField stays empty.
        if (iFolderType == 0)
        {
          if (iSubFolderType <= 0)
          {
            // Type 0 without sub-type uses SEND_ON for criteria 11, LAST_EDITED_ON when paging,
            // and CREATED_ON otherwise.
            if (iCustomSecurityOrderId == 11 && sOrderByFields.Length == 0)
            {
              sOrderByFields = " SEND_ON DESC";
              sOrderByField = "SEND_ON";
            }
            if (iCustomSecurityOrderId != 11 && iPageNumber > 0 && sOrderByFields.Length == 0)
            {
              sOrderByFields = " LAST_EDITED_ON DESC";
              sOrderByField = "LAST_EDITED_ON";
            }
            if (iCustomSecurityOrderId != 11 && iPageNumber <= 0 && sOrderByFields.Length == 0)
            {
              sOrderByFields = " CREATED_ON DESC";
              sOrderByField = "CREATED_ON";
            }
          }
          else if (iSubFolderType == 8)
          {
            if (sOrderByFields.Length == 0)
            {
              sOrderByFields = " DELETED_ON DESC";
              sOrderByField = "DELETED_ON";
            }
          }
          else if (sOrderByFields.Length == 0)
          {
            sOrderByFields = " CREATED_ON DESC";
            sOrderByField = "CREATED_ON";
          }
        }
        else if (iFolderType == 1)
        {
          // Type 1 uses SEND_ON for criteria 12 and LAST_EDITED_ON otherwise.
          if (iCustomSecurityOrderId == 12 && sOrderByFields.Length == 0)
          {
            sOrderByFields = " SEND_ON DESC";
            sOrderByField = "SEND_ON";
          }
          else if (sOrderByFields.Length == 0)
          {
            sOrderByFields = " LAST_EDITED_ON DESC";
            sOrderByField = "LAST_EDITED_ON";
          }
        }
        else if (iFolderType == 13 || iFolderType == 19)
        {
          if (iPageNumber > 0 && sOrderByFields.Length == 0)
          {
            sOrderByFields = " LAST_EDITED_ON DESC";
            sOrderByField = "LAST_EDITED_ON";
          }
          else if (sOrderByFields.Length == 0)
          {
            sOrderByFields = " ITEM_ID DESC";
            sOrderByField = "ITEM_ID";
          }
        }
        else if (iFolderType == 39 || iFolderType == 21 || iFolderType == 73)
        {
          if (iPageNumber > 0 && sOrderByFields.Length == 0)
          {
            sOrderByFields = " CREATED_ON DESC";
            sOrderByField = "CREATED_ON";
          }
          else if (sOrderByFields.Length == 0)
          {
            sOrderByFields = " ITEM_ID DESC";
            sOrderByField = "ITEM_ID";
          }
        }
        else if (iFolderType == 24)
        {
          if (iPageNumber > 0 && sOrderByFields.Length == 0)
          {
            sOrderByFields = " DATE_SENT DESC";
            sOrderByField = "DATE_SENT";
          }
          else if (sOrderByFields.Length == 0)
          {
            sOrderByFields = " ITEM_ID DESC";
            sOrderByField = "ITEM_ID";
          }
        }
        else if (sOrderByFields.Length == 0)
        {
          sOrderByFields = " ITEM_ID DESC";
          sOrderByField = "ITEM_ID";
        }

        // The sort column and ITEM_ID must be selected because paging orders by them. Contains
        // matches substrings, so PARENT_ITEM_ID already counts as ITEM_ID, and an empty
        // sOrderByField always counts as present.
        if (sFieldList.Length > 0)
        {
          if (!sFieldList.Contains(sOrderByField))
          {
            sFieldList = sFieldList + "," + sOrderByField;
          }
          if (!sFieldList.Contains("ITEM_ID"))
          {
            sFieldList = sFieldList + ",ITEM_ID";
          }
          if (iFolderType == 1)
          {
            // Task folders pass the list through GetTaskDelayFields for their extra columns.
            sFieldList = oWbs.GetTaskDelayFields(sFieldList);
          }
        }

        // Group counts come from the distinct, unpaged main query. For fields STATUS and TYPE this
        // gives "SELECT  STATUS,TYPE ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (…)G GROUP BY
        // STATUS,TYPE".
        if (sCountGroupFields != null && sCountGroupFields.Count > 0)
        {
          sGroupFields = string.Join(",", sCountGroupFields);
          if (sFieldList.Length > 0)
          {
            sExplorerCountGroupFieldsSQL = "SELECT  " + sGroupFields + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), 0, "") + ")G GROUP BY " + sGroupFields;
          }
          else
          {
            sExplorerCountGroupFieldsSQL = "SELECT " + sGroupFields + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ")G GROUP BY " + sGroupFields;
          }
        }

        if (iPageNumber > 0)
        {
          if (sFieldList.Length > 0)
          {
            if (sDBFieldNames.Length > 0)
            {
              // The batch entry drops the temp table, fills it with the distinct non-character
              // fields, then pages over it joined to the character details. ROW_NUMBER orders by
              // the sort with ITEM_ID as the tiebreak.
              sFieldList = sFieldsList;
              sParams2.Add(sTempTableDrop + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), 0, " INTO " + sTempTableName) + ";" + CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + " ,ITEM_ID) AS ROWNUM,* FROM (" + "SELECT " + sTempFieldList + " FROM " + sTempFolderField + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields, CEnumerator.DBManager.OrderBy.ASCENDING));
              // Marks the temp-table path, so the total count reads from that table rather than
              // rerunning the count query.
              bIsRecsSelWithOrderBy = true;
            }
            else
            {
              sParams2.Add(sTempTableDrop + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), 0, " INTO " + sTempTableName) + ";" + CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + " ,ITEM_ID) AS ROWNUM,* FROM (" + "SELECT * FROM " + sTempTableName + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields, CEnumerator.DBManager.OrderBy.ASCENDING));
              bIsRecsSelWithOrderBy = true;
            }
          }
          else
          {
            // Without a field list, paging numbers the distinct main query directly, ordered by
            // the sort alone.
            sParams2.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + ") AS ROWNUM,* FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields, CEnumerator.DBManager.OrderBy.ASCENDING));
          }
        }
        else if (sFieldList.Length > 0)
        {
          // Without paging, iRowCount goes to MakeDistinct, and the result is ordered by the
          // chosen sort.
          sParams2.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), iRowCount, ""), sOrderByFields, CEnumerator.DBManager.OrderBy.ASCENDING));
        }
        else
        {
          sParams2.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQL, iRowCount, ""), sOrderByFields, CEnumerator.DBManager.OrderBy.ASCENDING));
        }

        // The count query is added after the rows query, so its table follows the rows table in
        // the result.
        if (bGetCount && sParams2.Count > 0)
        {
          if (bIsRecsSelWithOrderBy)
          {
            // On the temp-table path, the count reads the temp table, which is then dropped in the
            // same statement.
            sParams2.Add("SELECT COUNT(1) TOTAL_COUNT FROM " + sTempTableName + ";IF OBJECT_ID ('TEMPDB.." + sTempTableName + "') IS NOT NULL DROP TABLE " + sTempTableName);
          }
          else
          {
            // Otherwise the count query's select list is swapped for COUNT(1) TOTAL_COUNT, with -1
            // passed as the row count.
            sParams2.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sExplorerCountSQL, -1, ""), "COUNT(1) TOTAL_COUNT"));
          }
        }

        if (sParams2.Count > 0)
        {
          // Every batch entry gets its tags filled. Type 3 uses sUserName for the login tag; all
          // others use msLoginName.
          for (int iQuery = 0; iQuery <= sParams2.Count - 1; iQuery++)
          {
            if (iFolderType == 3)
            {
              sParams2[iQuery] = sParams2[iQuery].Replace(LOGIN_NAME_REPLACE_TAG, moBaton.sUserName);
            }
            else
            {
              sParams2[iQuery] = sParams2[iQuery].Replace(LOGIN_NAME_REPLACE_TAG, moBaton.msLoginName);
            }
            sParams2[iQuery] = sParams2[iQuery].Replace(CURRENT_DATE_REPLACE_TAG, sCurrentDate);
          }

          // Grouped counting replaces the plain count: the count entry added above is removed and
          // the tag-filled grouped query is appended, so the grouped rows become table 1.
          if (sCountGroupFields != null && sCountGroupFields.Count > 0 && sExplorerCountGroupFieldsSQL.Length > 0)
          {
            if (bGetCount)
            {
              sParams2.RemoveAt(sParams2.Count - 1);
            }
            if (iFolderType == 3)
            {
              sExplorerCountGroupFieldsSQL = sExplorerCountGroupFieldsSQL.Replace(LOGIN_NAME_REPLACE_TAG, moBaton.sUserName);
            }
            else
            {
              sExplorerCountGroupFieldsSQL = sExplorerCountGroupFieldsSQL.Replace(LOGIN_NAME_REPLACE_TAG, moBaton.msLoginName);
            }
            sExplorerCountGroupFieldsSQL = sExplorerCountGroupFieldsSQL.Replace(CURRENT_DATE_REPLACE_TAG, sCurrentDate);
            sParams2.Add(sExplorerCountGroupFieldsSQL);
          }

          try
          {
            // bAllowDirtyReads is passed straight to GetData for the whole batch.
            oDsExplorer = oDB.GetData(sParams2, bAllowDirtyReads);
            if (oDsExplorer == null || oDsExplorer.Tables.Count == 0)
            {
              moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDERS, (int)PersonalFolderMessages.DOC_ALL_RECS_ERROR, null, 1), "", -1, -1, "", (int)CEnumerator.MessageClass.BUSINESS_ERROR, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.UNDEFINED_ERROR, null);
              return iExit;
            }

            // The result is rebuilt as rows (table 0), a single TOTAL_COUNT row (table 1) and
            // grouped rows (table 2), so table 1 holds the total as on the plain count path.
            // Groups of 4 and 6 give TOTAL_COUNT 10, and null counts are skipped.
            if (sCountGroupFields != null && sCountGroupFields.Count > 0 && sExplorerCountGroupFieldsSQL.Length > 0)
            {
              DataTable tblGroupCount = new DataTable();
              DataColumn colTotalCount = new DataColumn("TOTAL_COUNT", typeof(int));
              tblGroupCount.Columns.Add(colTotalCount);

              List<int> lstGroupedCount = (from row in oDsExplorer.Tables[1].AsEnumerable()
                                           where row.Field<int?>("GROUPED_COUNT").HasValue
                                           select row.Field<int>("GROUPED_COUNT")).ToList();

              int totalCount = 0;

              if (lstGroupedCount != null && lstGroupedCount.Count > 0)
              {
                totalCount = lstGroupedCount.Sum(x => x);
              }

              DataRow rowTotalCount = tblGroupCount.NewRow();
              rowTotalCount["TOTAL_COUNT"] = totalCount;
              tblGroupCount.Rows.Add(rowTotalCount);

              DataSet countDataSet = new DataSet();
              // Copies are added because a DataTable that already belongs to one DataSet cannot be
              // added to another.
              countDataSet.Tables.Add(oDsExplorer.Tables[0].Copy());
              countDataSet.Tables.Add(tblGroupCount);
              countDataSet.Tables.Add(oDsExplorer.Tables[1].Copy());

              oDsExplorer = countDataSet;
            }
          }
          catch (Exception oQueryExp)
          {
            //Retry without the user's filter, sort and field list so that the folder still opens
            if (sFilterCondition.Length > 0 || sFieldList.Length > 0 || sOriginalOrderBy.Length > 0)
            {
              // Connection failures skip the retry and are rethrown below.
              if (!oQueryExp.Message.Contains("Database connection failed."))
              {
                // The retry runs only the first batch entry, the rows query, so no count table
                // comes back.
                sSQL = sParams2[0];
                if (sFilterCondition.Length > 0)
                {
                  // The filter text is replaced by a false condition, so a retry that used a
                  // filter returns no rows.
                  sSQL = sSQL.Replace(sFilterCondition, " AND 1 = 0 ");
                }
                if (sOriginalOrderBy.Length > 0)
                {
                  string sOriginalOrderByClause = "ORDER BY " + sOriginalOrderBy;
                  // Text replacement works only where the exact strings appear in the generated
                  // query; otherwise that part of the query is unchanged.
                  sSQL = sSQL.Replace(sOriginalOrderByClause, " ORDER BY ITEM_ID");
                }
                if (sFieldList.Length > 0)
                {
                  sSQL = sSQL.Replace(sFieldList, " * ");
                }
                try
                {
                  oDsExplorer = oDB.GetData(sSQL, bAllowDirtyReads);
                  if (oDsExplorer == null || oDsExplorer.Tables.Count == 0)
                  {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDERS, (int)PersonalFolderMessages.DOC_ALL_RECS_ERROR, null, 1), "", -1, -1, "", (int)CEnumerator.MessageClass.BUSINESS_ERROR, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.UNDEFINED_ERROR, null);
                    return iExit;
                  }
                  // Even a successful retry reports FILTER_OR_SORT_INVALID and returns
                  // UNDEFINED_ERROR, while oDsExplorer keeps the retry's tables.
                  moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDERS, (int)PersonalFolderMessages.FILTER_OR_SORT_INVALID, null, 1), "", -1, -1, "", (int)CEnumerator.MessageClass.BUSINESS_ERROR, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.UNDEFINED_ERROR, null);
                  return iExit;
                }
                catch (Exception)
                {
                  moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDERS, (int)PersonalFolderMessages.FOLDER_QUERY_FAILED, null, 1), "", -1, -1, "", (int)CEnumerator.MessageClass.BUSINESS_ERROR, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.UNDEFINED_ERROR, null);
                  return iExit;
                }
              }
            }
            // Other failures, with or without a retry, report FOLDER_QUERY_FAILED. Connection
            // failures are rethrown with their message only and reach the outer catch.
            if (!oQueryExp.Message.Contains("Database connection failed."))
            {
              moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDERS, (int)PersonalFolderMessages.FOLDER_QUERY_FAILED, null, 1), "", -1, -1, "", (int)CEnumerator.MessageClass.BUSINESS_ERROR, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.UNDEFINED_ERROR, null);
              return iExit;
            }
            throw new Exception(oQueryExp.Message);
          }
        }

        // Reached only when the batch ran and returned at least one table.
        iExit = CEnumerator.ReturnCode.CODE_VALID;
      }
      catch (Exception Exp)
      {
        //General Error - An Error Occured while getting the Folder details - %1
        sMsgParams = new List<string>();
        // The exception text becomes the single message parameter.
        sMsgParams.Add(Exp.Message);

        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDERS, (int)PersonalFolderMessages.DB_SEL_FLDR_DET, sMsgParams, 1), "", -1, -1, "", (int)CEnumerator.MessageClass.BUSINESS_ERROR, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.UNDEFINED_ERROR, null);
      }
      finally
      {
        oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.AfterClass);
        // The locals are released on every exit, after the AfterClass diagnosis call.
        oDiag = null;
        oDsBookmark = null;
        oDSResultSetCount = null;
        oDB = null;
        sMsgParams = null;
        sParams2 = null;
        sParams = null;
        sFolderNames = null;
        sParamsCount = null;
        oDSUserOriginData = null;
        oTools = null;
        oUtiltity = null;
        oWbs = null;
      }

      return iExit;
    }
  }
}
