/*
 * Builds and runs the SQL that lists one personal folder's items, returning a page of rows and,
 * optionally, a total or grouped count in oDsExplorer. The folder's own row supplies its object
 * type, sub type, view mode, rule condition and any system or custom criterion. One batched query
 * then loads custom char columns, project-security flags and type-specific extras. A switch on
 * object type picks CSQLManager templates and fills their positional parameter lists. It may wrap
 * the result in project-security templates, then appends paged, ordered and count statements to
 * sStatements. Tags are filled, the batch runs in one DBManager.GetData call, and failures become
 * moBaton.Messages entries with a Failed return code.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_MessageBank;

namespace PelvaNix
{
  public partial class CPersonalFolder
  {
    /// <summary>
    /// Get all documents in a selected personal folder
    /// </summary>
    /// <param name="iFolderID">Took folder ID</param>
    /// <param name="sFilterCondition">Filter condition</param>      
    /// <param name="iRowCount">Row count, zero to get all rows</param>
    /// <param name="sFieldList">Field list</param>
    /// <param name="oDsExplorer">Output explorer data</param>
    /// <param name="sOrderByFields">OrderBy fields</param>
    /// <returns>Return code</returns>
    public Wrench_Shared.CEnumerator.ReturnCode GetObjectPersonalFolderDetails(int iFolderID, string sFilterCondition, int iRowCount, int iPageNumber, bool bGetCount, string sFieldList, List<string> sCountGroupFields, ref DataSet oDsExplorer, string sOrderByFields = "", bool bAllowDirtyReads = true)
    {
      CDiagnostics diagnostics = new CDiagnostics(ref moBaton);
      CTools tools = new CTools(ref moBaton);
      // Stays Failed until the last statement of the try block, so every early return below
      // reports Failed. The finally block still runs the after-diagnosis hook on each of those
      // exits.
      Wrench_Shared.CEnumerator.ReturnCode iRetVal = Wrench_Shared.CEnumerator.ReturnCode.Failed;
      CDBManager DBManager = null;
      DataSet dsTemp = null;
      DataSet dsConnection = null;
      DataSet dsResult = null;
      DataSet dsExtRace = null;
      DataSet dsCustomCriteria = null;
      // Only used by the outer catch, to pass the exception text as the parameter of message 1.
      List<string> oStatements = null;
      List<string> sParms = null;
      List<string> sParms2 = null;
      // The final batch run by one GetData call. Result table i comes from statement i, so the
      // order of the Add calls fixes the layout: rows first, then the count or grouped count. The
      // same list is used first for the setup batch and is cleared before the switch.
      List<string> sStatements = null;
      // Filled by GetCustomPersonalFolderSQL for folders with a system criterion. Element 0 is
      // read as the row query and element 1 as the count query; a shorter list leaves the matching
      // SQL text as it was.
      List<string> columnsList = new List<string>();
      // Holds " TOP n" when a positive iRowCount is given, for example " TOP 50". It is only
      // handed to GetCustomPersonalFolderSQL; the template-built queries pass iRowCount straight
      // to CSQLManager instead.
      string sTop = string.Empty;
      string sSQL = string.Empty;
      string sSQLForCount = string.Empty;
      // Comma-led list of custom char columns, such as ,CHAR_001,CHAR_002, so it can be appended
      // right after a fixed select list inside a template. It is empty when the setup query
      // returns no chars.
      string sCharList = string.Empty;
      // Each starts at -1, meaning not read. The int.TryParse calls that fill them always write
      // their out argument, so a present but unparsable value becomes 0, not -1. For OBJECT_TYPE
      // that leads into the case 0 arm of the switch.
      int iObjectTypeId = -1, iViewMode = -1, iEnableProjectsecurity = -1, iShowProjectDependentDocs = -1, iSubTYpe = -1, iCustomCriteriaId = -1, iDisplayCustomLovDesc = -1, iOrderAreaLevelCount = -1, iRestrictOriginWiseAccess = -1, iExtraConditionFlag = -1, iCustCriteriaId = -1;
      string sInternalQuery = string.Empty;
      string sExtraCondition = string.Empty;
      string sOriginCode = string.Empty;
      // Extra select columns for every order-area level, built from MAX_LEVEL for object types 0
      // and 1, and for type 13 when it has a system criterion. It is empty for all other types.
      string sFieldListAreaLevel = string.Empty;
      // The caller's field list split on commas, taken before any default sort column is appended.
      // The later Contains checks compare whole elements against it, so CREATED_ON matches an
      // entry CREATED_ON but not one with surrounding spaces or an alias.
      String[] arrFieldList = null;
      string sExtraOriginCode = string.Empty;
      // Keeps the caller's sort text before any branch assigns a default to sOrderByFields. The
      // error probe in the inner catch uses it to strip only an ORDER BY that the caller supplied.
      string sOrderBy = sOrderByFields;
      string sOriginCondition = string.Empty;
      // Set when the row statement fills the per-user temp table, so the count is taken from that
      // table (which also drops it) instead of from a separate count query.
      bool bExecTempDB = false;
      // Filled by GetUserOrigin just before the switch. sVendorOrigin is passed into the document
      // and GetIdocs templates unless iOrigin is 3, in which case an empty string goes in its
      // place.
      string sVendorOrigin = string.Empty;
      string sOrigin = string.Empty;
      int iOrigin = -1;
      // Tag texts built from two LiveCriteria names. After the switch every final statement has
      // the first tag replaced by the login name, or by the user name for object type 3, and the
      // second by today's date.
      string sTransFilter = "_#WRENCH_TAG_START#_" + CEnumerator.PersonalFolder.LiveCriteria.START_700.ToString() + "_#WRENCH_TAG_END#_";
      string sTransFilter1 = "_#WRENCH_TAG_START#_" + CEnumerator.PersonalFolder.LiveCriteria.START_1200.ToString() + "_#WRENCH_TAG_END#_";
      // Today's date at date accuracy, as produced by tools.GetDate. It replaces the sTransFilter1
      // tag in each final statement and in the grouped count.
      string sERACEStaus = tools.GetDate(CEnumerator.TimeAccuracy.Date, false);
      CUtility utility = new CUtility(ref moBaton);
      CWorkBreakdownStructure wbs = new CWorkBreakdownStructure(ref moBaton);
      string sTempIdoc = string.Empty;
      string sTempIdocQuery = string.Empty;
      string sTempIdocCountQuery = string.Empty;
      string sUnionQuery = string.Empty;
      // Condition produced by GetFolderItemCondition for the second half of a UNION ALL. It is
      // keyed on the item id column of the object type, for example WD.TASK_ID or TM.TRANS_ID.
      string sFolderItemCondition = string.Empty;
      List<string> sUnionParms = null;
      // Snapshot of a parameter list, taken after the row query's parameters are complete but
      // before the list is reshaped for counting. The UNION ALL step swaps its third element for
      // sFolderItemCondition. Only the non-criterion branches of cases 1, 13, 19, 21 and 73 set
      // it, so it stays null otherwise.
      List<string> sParmsCopy = null;
      string sWbsLevelQuery = string.Empty;
      // Starts at 0. Like any value other than 1, 0 selects the level-code display in case 1.
      int iWbsLevelDisplayStyle = 0;
      // Read from RESTRICT_DOC_VISIBLITY_TO_USER in case 0. A failed read is forced back to 0, so
      // the restriction is simply skipped.
      int hasDefaultDocAccessPermission = 0;
      string sTransAccess = string.Empty;
      string sTPECondition = string.Empty;
      string sGroupFields = string.Empty;
      // Grouped-count statement. When it is non-empty and grouping fields are given, it replaces
      // the last statement of the batch, and its result is folded into a TOTAL_COUNT table.
      string sGridtotalCount = string.Empty;
      string sTransmittalAccessQuery = string.Empty;
      List<string> sProjectSecurityParms = null;
      string sProjectSecurityDocumentsFilter = string.Empty;
      // Split of the caller's field list for document folders of sub type 0 or -1. Entries named
      // CHAR_..._000 go to the summary list and the rest to the document list. The two From/Field
      // strings describe the temp-table join that brings the summary chars back.
      string sFieldListSummary = string.Empty;
      string sFieldListDocument = string.Empty;
      string sFieldListSummaryFrom = string.Empty;
      string sFieldListSummaryField = string.Empty;

      try
      {
        // Paired with the AfterBizMethod call in finally. Because this sits inside the try, both
        // hooks run for every call that gets this far.
        diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeforeBizMethod);

        // Created inside the try, so a failure here is reported as message 1 by the outer catch
        // instead of escaping the method.
        DBManager = new CDBManager(ref moBaton);

        //check Parameters      
        if (iFolderID < -8)
        {
          // A folder id below -8 is refused with message 2 before any database work. Every id from
          // -8 upward goes on to the folder lookup.
          moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDER, 2), "");
          return iRetVal;
        }

        // Only a positive row count produces the TOP clause; zero or a negative count leaves sTop
        // empty.
        if (iRowCount > 0)
          sTop = " TOP " + iRowCount.ToString();

        // Temp-table name per folder and user: folder 12 and user 7 give [#TEMP_12_7]. The leading
        // # inside the brackets makes SQL Server treat it as a session-local temporary table,
        // which is why the existence check looks in TEMPDB.
        sTempIdoc = "[#TEMP_" + iFolderID.ToString() + "_" + moBaton.iUserId.ToString() + "]";

        //Get select Folder details
        sParms = new List<string>();
        sParms.Add(iFolderID.ToString());
        // Fetches the folder's own definition; only row 0 of table 0 is read below.
        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.MY_TASKS, (int)CEnumerator.MyTasksQueries.GetPersonalFolderDetails, sParms);

        // If the catalogue returns no SQL text, the whole block is skipped. The object type, view
        // mode and criteria then stay at -1 and the rule stays empty.
        if (sSQL.Length > 0)
        {
          dsTemp = new DataSet();
          dsTemp = DBManager.GetData(sSQL);

          // A missing folder row is reported with message 66 and ends the call with Failed.
          if (dsTemp == null || dsTemp.Tables.Count == 0 || dsTemp.Tables[0].Rows.Count == 0)
          {
            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDER, 66), "");
            return iRetVal;
          }

          // OBJECT_TYPE drives the switch below. VIEW_MODE decides, in each arm, whether the rule
          // condition and the folder id are passed to the template or replaced.
          int.TryParse(dsTemp.Tables[0].Rows[0]["OBJECT_TYPE"].ToString(), out iObjectTypeId);
          int.TryParse(dsTemp.Tables[0].Rows[0]["VIEW_MODE"].ToString(), out iViewMode);
          sInternalQuery = dsTemp.Tables[0].Rows[0]["RULE_INTERNAL"].ToString();
          // Every single quote in the stored rule is swapped for the *_NCS_SINGLE_QUOTES_* marker
          // before the text becomes a template parameter. The same swap is applied below to every
          // SQL fragment that is nested inside another template.
          sInternalQuery = sInternalQuery.Replace(@"'", "*_NCS_SINGLE_QUOTES_*");

          // Wrapping the rule in parentheses keeps an OR inside it from binding to the AND
          // conditions that the template places around it. For example, A OR B is passed on as (A
          // OR B).
          if (sInternalQuery.Length > 0)
            sInternalQuery = "(" + sInternalQuery + ")";

          // OBJECT_SUB_TYPE chooses among the document branches of case 0. In case 1 it decides
          // whether the WBS summary condition is added.
          int.TryParse(dsTemp.Tables[0].Rows[0]["OBJECT_SUB_TYPE"].ToString(), out iSubTYpe);

          //Combined System Personal Folder or Custom Personal Folder
          if (dsTemp.Tables[0].Rows[0]["SYS_CRITERIA_ID"] != DBNull.Value && dsTemp.Tables[0].Rows[0]["SYS_CRITERIA_ID"].ToString().Length > 0)
          {
            // A system criterion id of 0, or one that does not parse, is turned into -1. Every
            // later test for a system criterion is then a plain comparison with -1.
            int.TryParse(dsTemp.Tables[0].Rows[0]["SYS_CRITERIA_ID"].ToString(), out iCustomCriteriaId);
            if (iCustomCriteriaId == 0) iCustomCriteriaId = -1;
          }

          //custom personal folder rule condition
          if (dsTemp.Tables[0].Rows[0]["CUST_CRITERIA_ID"] != DBNull.Value && dsTemp.Tables[0].Rows[0]["CUST_CRITERIA_ID"].ToString().Length > 0)
          {
            // A positive custom criterion replaces the folder's rule with CUST_CRITERIA_INTERNAL
            // from PERSONAL_FOLDER_CUSTOM_CRITERIA. GetFieldValue writes straight into
            // sInternalQuery by reference, and the result gets the same quote marker and
            // parentheses as the folder rule.
            int.TryParse(dsTemp.Tables[0].Rows[0]["CUST_CRITERIA_ID"].ToString(), out iCustCriteriaId);
            if (iCustCriteriaId > 0)
            {
              dsCustomCriteria = new DataSet();
              CSQLManager.MakeParm(ref dsCustomCriteria, "CUST_CRITERIA_ID", CEnumerator.DBManager.DataTypes.Int, iCustCriteriaId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
              DBManager.GetFieldValue("PERSONAL_FOLDER_CUSTOM_CRITERIA", "CUST_CRITERIA_INTERNAL", ref sInternalQuery, dsCustomCriteria);
              sInternalQuery = sInternalQuery.Replace(@"'", "*_NCS_SINGLE_QUOTES_*");
              if (sInternalQuery.Length > 0)
                sInternalQuery = "(" + sInternalQuery + ")";
            }
          }
        }

        // Fresh lists for the setup batch of up to four statements.
        sParms = new List<string>();
        sStatements = new List<string>();
        sSQL = string.Empty;

        // The char-list query asks for object type 5 when the folder holds type 6, and for type 0
        // when it holds type 19, so those folders get the custom chars of types 5 and 0. Every
        // other type uses its own id.
        if (iObjectTypeId == 6)
          sParms.Add("5");
        else if (iObjectTypeId == 19)
          sParms.Add("0");
        else
          sParms.Add(iObjectTypeId.ToString());

        // The DISP_CUST_LOV_DESC flag must be readable. A failed read throws, and the outer catch
        // turns that into message 1 carrying the text of message 67.
        if (DBManager.GetFieldValue<int>("SYS_CONFIG", "DISP_CUST_LOV_DESC", ref iDisplayCustomLovDesc) == CEnumerator.ReturnCode.Failed)
        {
          throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDER, 67));
        }

        // Statement 0 of the setup batch; its CHAR_LIST becomes sCharList.
        sStatements.Add(CSQLManager.GetSQL(CEnumerator.Modules.CUSTOM_CHARS, (int)CEnumerator.CustomCharsQueries.GetCharsIdForPersoanalFolderFieldList, sParms));

        // Clear rather than a new list: the object-type value added above must be gone before the
        // login name goes in for the status query.
        sParms.Clear();
        sParms.Add(moBaton.msLoginName);
        // Statement 1. Its ENABLE_PROJ_SECURITY and SHOW_PROJ_INDEPENDENT_DOCS columns set the
        // project-security switches used by most arms of the switch.
        sStatements.Add(CSQLManager.GetSQL(CEnumerator.Modules.MY_TASKS, (int)CEnumerator.MyTasksQueries.CheckUserStatus, sParms));

        if (iObjectTypeId == 0)
        {
          // Only object type 0 adds this third statement, a discipline lookup with the literal
          // code GD and 0. Its LEVEL column becomes sOriginCode for the document template.
          sParms = new List<string>();
          sParms.Add("GD");
          sParms.Add("0");
          sStatements.Add(CSQLManager.GetSQL(CEnumerator.Modules.COMMUNICATION, (int)CEnumerator.CommunicationQueries.GetDisplineIdByDisplineCode, sParms));
        }

        if (iCustomCriteriaId != -1 && iObjectTypeId == 13)
        {
          // Object type 13 with a system criterion adds a second char-list query for type 0
          // instead. The two possible third statements never occur together, so table 2 has one
          // meaning per object type.
          sParms = new List<string>();
          sParms.Add("0");
          sStatements.Add(CSQLManager.GetSQL(CEnumerator.Modules.CUSTOM_CHARS, (int)CEnumerator.CustomCharsQueries.GetCharsIdForPersoanalFolderFieldList, sParms));
        }

        if (sStatements.Count > 0)
        {
          dsConnection = new DataSet();
          // All setup statements run in one round trip, and the returned tables follow the order
          // in which the statements were added.
          dsConnection = DBManager.GetData(sStatements);

          if (dsConnection != null && dsConnection.Tables.Count > 0 && dsConnection.Tables[0].Rows.Count > 0)
          {
            // CHAR_LIST from table 0 is quote-marked and given a leading comma, so CHAR_1,CHAR_2
            // becomes ,CHAR_1,CHAR_2. An empty list stays empty, so nothing is appended to any
            // select list.
            sCharList = dsConnection.Tables[0].Rows[0]["CHAR_LIST"].ToString();

            if (sCharList.Length > 0)
            {
              sCharList = sCharList.Replace(@"'", "*_NCS_SINGLE_QUOTES_*");
              sCharList = "," + sCharList;
            }
          }

          if (dsConnection != null && dsConnection.Tables.Count > 1 && dsConnection.Tables[1].Rows.Count > 0)
          {
            // A value that does not parse becomes 0, which turns project security off. A missing
            // table 1 leaves both at -1, which matches none of the later tests for 1 or 0.
            int.TryParse(dsConnection.Tables[1].Rows[0]["ENABLE_PROJ_SECURITY"].ToString(), out iEnableProjectsecurity);
            int.TryParse(dsConnection.Tables[1].Rows[0]["SHOW_PROJ_INDEPENDENT_DOCS"].ToString(), out iShowProjectDependentDocs);
          }

          if (iObjectTypeId == 13 && dsConnection != null && dsConnection.Tables.Count > 2 && dsConnection.Tables[2].Rows.Count > 0)
          {
            // For type 13 the second char list is appended: ,CHAR_1 plus CHAR_9 gives
            // ,CHAR_1,CHAR_9. With no first list the result is ,CHAR_9, so the leading comma is
            // kept either way.
            String LIVE_PR_CHAR_LIST = dsConnection.Tables[2].Rows[0]["CHAR_LIST"].ToString();
            if (LIVE_PR_CHAR_LIST.Length > 0)
            {
              LIVE_PR_CHAR_LIST = LIVE_PR_CHAR_LIST.Replace(@"'", "*_NCS_SINGLE_QUOTES_*");
              if (sCharList.Length > 0)
              {
                sCharList = sCharList + "," + LIVE_PR_CHAR_LIST;
              }
              else
              {
                sCharList = "," + LIVE_PR_CHAR_LIST;
              }
            }
          }
          if (iObjectTypeId != 13 && dsConnection != null && dsConnection.Tables.Count > 2 && dsConnection.Tables[2].Rows.Count > 0)
          {
            // For the other types, table 2 can only come from the type 0 discipline lookup. Its
            // LEVEL feeds the origin-code parameter of the document template.
            sOriginCode = dsConnection.Tables[2].Rows[0]["LEVEL"].ToString();
          }
        }

        // Get maximum order area level (In SECTION_DETAILS)
        if (iObjectTypeId == 1)
        {
          // Object type 1 builds one pair of area-level columns per level, from 0 to MAX_LEVEL
          // inclusive, aliased from OAC. MAX_LEVEL 2 adds three pairs: , OAC.LEVEL_0 AREA_LEVEL_0,
          // OAC.LEVEL_DESC_0 AREA_DESC_LEVEL_0, then the same for 1 and 2. No row leaves the list
          // empty; an unparsable MAX_LEVEL gives 0 and so one pair.
          sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetMaxOrderAreaLevel);
          dsResult = new DataSet();
          dsResult = DBManager.GetData(sSQL);

          if (dsResult.Tables[0].Rows.Count > 0)
          {
            int.TryParse(dsResult.Tables[0].Rows[0]["MAX_LEVEL"].ToString(), out iOrderAreaLevelCount);

            for (int i = 0; i <= iOrderAreaLevelCount; i++)
            {
              sFieldListAreaLevel = sFieldListAreaLevel + ", OAC.LEVEL_" + i.ToString() + " AREA_LEVEL_" + i.ToString() + ", OAC.LEVEL_DESC_" + i.ToString() + " AREA_DESC_LEVEL_" + i.ToString();
            }
          }
        }
        else if (iObjectTypeId == 0 || (iCustomCriteriaId != -1 && iObjectTypeId == 13))
        {
          // Object type 0, and type 13 with a system criterion, build the same pairs but from the
          // ORDER_AREA alias. The templates these columns are passed into therefore have to expose
          // that alias.
          sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetMaxOrderAreaLevel);
          dsResult = new DataSet();
          dsResult = DBManager.GetData(sSQL);

          if (dsResult.Tables[0].Rows.Count > 0)
          {
            int.TryParse(dsResult.Tables[0].Rows[0]["MAX_LEVEL"].ToString(), out iOrderAreaLevelCount);
            for (int i = 0; i <= iOrderAreaLevelCount; i++)
            {
              sFieldListAreaLevel = sFieldListAreaLevel + ", ORDER_AREA.LEVEL_" + i.ToString() + " AREA_LEVEL_" + i.ToString() + ", ORDER_AREA.LEVEL_DESC_" + i.ToString() + " AREA_DESC_LEVEL_" + i.ToString();
            }
          }
        }

        // The caller's filter is wrapped once here, so each later use appends it as a complete
        // clause: STATUS = 1 becomes " AND  ( STATUS = 1 ) ". An empty filter stays empty and
        // appends nothing. The inner catch searches the built SQL for exactly this wrapped text.
        if (sFilterCondition.Length > 0)
          sFilterCondition = " AND " + " ( " + sFilterCondition + " ) ";

        // From here the list collects the final statements; the setup results have already been
        // read.
        sStatements.Clear();

        //Get Object Custom Char List
        if (sFieldList.Length > 0 && iObjectTypeId == 0)
        {
          // Only document folders of sub type 0 or -1 split the field list. An entry that starts
          // with CHAR_ and ends with _000 is a summary char: DOC_NO,CHAR_5_000,TITLE gives a
          // summary list CHAR_5_000 and a document list DOC_NO,TITLE. Entries are not trimmed, so
          // a space after a comma sends the entry to the document list.
          if (iSubTYpe == 0 || iSubTYpe == -1)
          {
            arrFieldList = sFieldList.Split(',');
            for (int i = 0; arrFieldList.Length > i; i++)
            {
              if (arrFieldList[i].StartsWith("CHAR_") && arrFieldList[i].EndsWith("_000"))
              {
                if (sFieldListSummary.Length == 0)
                  sFieldListSummary = "" + arrFieldList[i];
                else
                  sFieldListSummary = sFieldListSummary + ',' + arrFieldList[i];
              }
              else
              {
                if (sFieldListDocument.Length == 0)
                  sFieldListDocument = "" + arrFieldList[i];
                else
                  sFieldListDocument = sFieldListDocument + ',' + arrFieldList[i];
              }
            }
            if (sFieldListSummary.Length > 0)
            {
              // With summary chars, the paged query later reads the temp table left-joined to
              // CUSTOM_DOC_CHAR_DETAILS on OBJECT_ID = ITEM_ID. It selects every temp column plus
              // the summary chars, for example [#TEMP_12_7].*,CHAR_5_000. The left join keeps
              // items that have no char row.
              sFieldListSummaryFrom = sTempIdoc + " LEFT JOIN CUSTOM_DOC_CHAR_DETAILS CDCD ON CDCD.OBJECT_ID = " + sTempIdoc + ".ITEM_ID";
              sFieldListSummaryField = sTempIdoc + ".*," + sFieldListSummary;
            }
          }
        }

        // Split again for all types, before any default sort column is appended, so the Contains
        // checks below see only what the caller asked for.
        arrFieldList = sFieldList.Split(',');

        // Drops a leftover temp table of the same name first, so a repeated call by the same user
        // on the same folder can run SELECT INTO again.
        sTempIdocQuery = "IF OBJECT_ID('TEMPDB.." + sTempIdoc + "') IS NOT NULL DROP TABLE " + sTempIdoc + ";\n";
        // Counts the temp table and then drops it. This is the only statement that removes the
        // table within the batch, so a temp-table path without this count leaves the table until
        // the next call's drop or the end of the session.
        sTempIdocCountQuery = "SELECT COUNT(1) TOTAL_COUNT FROM " + sTempIdoc + ";IF OBJECT_ID ('TEMPDB.." + sTempIdoc + "') IS NOT NULL DROP TABLE " + sTempIdoc;

        //Origin
        utility.GetUserOrigin(moBaton.msLoginName, ref iOrigin, ref sOrigin, ref sVendorOrigin);

        // Each arm fills sParms in the order its templates expect, builds a row query and a count
        // query, and appends the row statement and, when asked, the count statement. An object
        // type without an arm adds nothing, and the method then returns Success without touching
        // oDsExplorer.
        switch (iObjectTypeId)
        {
          // Document folders: the origin and visibility restrictions are worked out first, then
          // one sub-type branch builds the query.
          case 0:
            {
              // Unlike the visibility flag below, a failed read of RESTRICT_ORIGIN_WISE_DOC_ACCESS
              // stops the call with message 65.
              if (DBManager.GetFieldValue<int>("CONFIG_DOC", "RESTRICT_ORIGIN_WISE_DOC_ACCESS", ref iRestrictOriginWiseAccess) != CEnumerator.ReturnCode.Success)
              {
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDER, 65), "");
                return iRetVal;
              }
              if (iRestrictOriginWiseAccess == 1)
              {
                sParms = new List<string>();
                sParms.Add(moBaton.msLoginName);
                dsExtRace = new DataSet();
                // Re-runs the user status query cut down to DISPLN_CODE and ORIGIN_CODE. A user
                // with no row is refused with message 68.
                dsExtRace = DBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.MY_TASKS, (int)CEnumerator.MyTasksQueries.CheckUserStatus, sParms), "DISPLN_CODE,ORIGIN_CODE"));
                if (dsExtRace == null || dsExtRace.Tables.Count <= 0 || dsExtRace.Tables[0].Rows.Count <= 0)
                {
                  moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDER, 68), "");
                  return iRetVal;
                }

                sExtraOriginCode = dsExtRace.Tables[0].Rows[0]["ORIGIN_CODE"].ToString().Trim();

                switch (sExtraOriginCode)
                {
                  case "I":
                    iExtraConditionFlag = 3;
                    break;
                  case "V":
                    iExtraConditionFlag = 1;
                    break;
                  case "C":
                    iExtraConditionFlag = 0;
                    break;
                  case "O":
                    iExtraConditionFlag = 2;
                    break;
                }
                if (iExtraConditionFlag != 3)
                {
                  sParms = new List<string>();
                  sParms.Add(dsExtRace.Tables[0].Rows[0]["DISPLN_CODE"].ToString());
                  sParms.Add(iExtraConditionFlag.ToString());
                  sOriginCondition = CSQLManager.GetSQL(CEnumerator.Modules.USER_MGMT, (int)CEnumerator.UserMgmtQueries.GetCompanyIDsByDisplineAndOrigin, sParms);
                }
              }

              // Restrict document visibility to the user
              if (DBManager.GetFieldValue<int>("SYS_CONFIG", "RESTRICT_DOC_VISIBLITY_TO_USER", ref hasDefaultDocAccessPermission) != CEnumerator.ReturnCode.Success)
              {
                // A failed read is treated as the restriction being off.
                hasDefaultDocAccessPermission = 0;
              }
              if (hasDefaultDocAccessPermission == 1)
              {
                // With project security on, the access text also gets a project-security condition
                // tied to DOC_INFO.ORDER_ID. Otherwise sTPECondition stays empty and is passed in
                // empty.
                if (iEnableProjectsecurity == 1)
                {
                  sParms = new List<string>();
                  sParms.Add("DOC_INFO.ORDER_ID");
                  sParms.Add(moBaton.msLoginName);
                  sTPECondition = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.GetProjectSecurityCondition, sParms);
                  sTPECondition = sTPECondition.Replace(@"'", "*_NCS_SINGLE_QUOTES_*");
                }
                sParms = new List<string>();
                sParms.Add(moBaton.msLoginName);
                sParms.Add(sTPECondition);
                // The access text is quote-marked because it is passed as a parameter into the
                // document template.
                sTransAccess = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.GetPersonalFolderTransAccess, sParms);
                sTransAccess = sTransAccess.Replace(@"'", "*_NCS_SINGLE_QUOTES_*");
              }

              // Sub type 0, or -1 when none was read, uses the DocumentsPlusSection template. It
              // is the only document branch with summary chars, temp tables and a separate
              // project-security filter parameter.
              if (iSubTYpe == 0 || iSubTYpe == -1)
              {
                sParms = new List<string>();
                // This always-false condition stands in for the rule whenever a view mode or an
                // empty rule must match nothing.
                sExtraCondition = " 1=0 ";
                // Parameter 0 holds the extra select columns. Summary chars go in only when no
                // page is asked for or a grouped count needs them. A paged request with summary
                // chars gets only the area levels, because its summary chars come from the
                // temp-table join. A field list without summary chars also gets the area levels
                // alone, and no field list gets every custom char.
                if (sFieldListSummary.Length > 0 && iPageNumber <= 0)
                {
                  sParms.Add("," + sFieldListSummary + sFieldListAreaLevel);
                }
                else if (sFieldListSummary.Length > 0 && sCountGroupFields != null && sCountGroupFields.Count > 0)
                {
                  sParms.Add("," + sFieldListSummary + sFieldListAreaLevel);
                }
                else if (sFieldList.Length > 0)
                {
                  sParms.Add(sFieldListAreaLevel);
                }
                else
                {
                  sParms.Add(sCharList + sFieldListAreaLevel);
                }
                sParms.Add(iFolderID.ToString());

                // An empty rule matches nothing for an ordinary folder, but becomes 1=1 when a
                // system criterion is set, so the rule excludes nothing from a criterion folder.
                if (sInternalQuery.Length == 0 && iCustomCriteriaId == -1)
                  sInternalQuery = sExtraCondition;
                else if (sInternalQuery.Length == 0 && iCustomCriteriaId != -1)
                  sInternalQuery = "1=1";

                // View mode sets two parameters. Modes 0 and 2 pass the rule, while 1 and 3 pass
                // 1=0 in its place. Modes 0 and 1 pass the folder id, while 2 and 3 pass -1
                // instead. Any other mode adds neither, so each later parameter lands two
                // positions earlier.
                if (iViewMode == 0)
                {
                  sParms.Add(sInternalQuery);
                  sParms.Add(iFolderID.ToString());
                }
                else if (iViewMode == 2)
                {
                  sParms.Add(sInternalQuery);
                  sParms.Add("-1");
                }
                else if (iViewMode == 1)
                {
                  sParms.Add(sExtraCondition);
                  sParms.Add(iFolderID.ToString());
                }
                else if (iViewMode == 3)
                {
                  sParms.Add(sExtraCondition);
                  sParms.Add("-1");
                }
                // The login name is the last parameter shared by both branches; the criterion
                // branch passes the list as built so far.
                sParms.Add(moBaton.msLoginName);
                if (iCustomCriteriaId != -1)
                {
                  // With a system criterion the SQL comes from GetCustomPersonalFolderSQL, which
                  // receives the wrapped filter and sTop. A failed call leaves sSQL and
                  // sSQLForCount as they were.
                  if (GetCustomPersonalFolderSQL(iCustomCriteriaId, sTop, sParms, ref columnsList, sFilterCondition) == CEnumerator.ReturnCode.Success)
                  {
                    if (columnsList.Count > 0)
                      sSQL = columnsList[0];

                    if (columnsList.Count > 1)
                      sSQLForCount = columnsList[1];
                  }
                }
                else
                {
                  // The remaining document parameters, in template order: an empty slot, the
                  // origin code from table 2, the quote-marked filter, the quote-marked origin
                  // condition, the vendor origin (empty for iOrigin 3), the access text and the
                  // project-security filter.
                  sParms.Add(string.Empty);
                  sParms.Add(sOriginCode);
                  sParms.Add(sFilterCondition.Replace(@"'", "*_NCS_SINGLE_QUOTES_*"));
                  sParms.Add(sOriginCondition.Replace(@"'", "*_NCS_SINGLE_QUOTES_*"));

                  if (iOrigin == 3)
                    sParms.Add(@"");
                  else
                    sParms.Add(sVendorOrigin);

                  sParms.Add(sTransAccess);

                  if (iEnableProjectsecurity == 1)
                  {
                    sProjectSecurityParms = new List<string>();
                    sProjectSecurityParms.Add(moBaton.msLoginName);
                    // The project-security filter depends on whether project-independent documents
                    // are shown: the values 1 and 0 pick different templates, and any other value
                    // leaves the filter empty.
                    if (iShowProjectDependentDocs == 1)
                      sProjectSecurityDocumentsFilter = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.GetDocumentsFilterWithProjectSecurityAndShowProjectIndependentDocumentsEnabled, sProjectSecurityParms);
                    else if (iShowProjectDependentDocs == 0)
                      sProjectSecurityDocumentsFilter = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.GetDocumentsFilterWithProjectSecurityEnabledAndShowProjectIndependentDocumentsDisabled, sProjectSecurityParms);

                    sParms.Add(sProjectSecurityDocumentsFilter.Replace(@"'", "*_NCS_SINGLE_QUOTES_*"));
                  }
                  else
                  {
                    sParms.Add(""); //Instead of sProjectSecurityDocumentsFilter, just pass blank as no project security.
                  }

                  // Row query from DocumentsPlusSection with twelve parameters: extras, folder id,
                  // rule, folder id or -1, login, empty slot, origin code, filter, origin
                  // condition, vendor origin, access text and project-security filter.
                  sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.DocumentsPlusSection, sParms);
                  // When CUSTOM_CHAR_MSTR holds fewer than 300 CHAR_ID rows, the WITH (FORCESCAN)
                  // table hint is stripped from the row query. The count query built below keeps
                  // whatever hints its template has.
                  if (DBManager.GetRowCount("CUSTOM_CHAR_MSTR", "CHAR_ID") < 300)
                    sSQL = sSQL.Replace("WITH (FORCESCAN)", "");
                  // Reshapes the list for DocumentsForSectionCount. Dropping index 0 removes the
                  // extras, so the rule moves to index 1 and is quote-marked again. The two
                  // RemoveAt(5) calls then drop the origin code and, once it has shifted down, the
                  // filter. The count template gets folder id, rule, folder id or -1, login, empty
                  // slot, origin condition, vendor origin, access text and project-security
                  // filter.
                  sParms.RemoveAt(0);
                  sParms[1] = sParms[1].Replace(@"'", "*_NCS_SINGLE_QUOTES_*");
                  sParms.RemoveAt(5);
                  sParms.RemoveAt(5);
                  sSQLForCount = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.DocumentsForSectionCount, sParms);
                  // The wrapped filter is appended to both queries as plain text, after the
                  // templates have been expanded.
                  sSQL += sFilterCondition;
                  sSQLForCount += sFilterCondition;
                }

                // For a system criterion other than 6 and 11, each finished query is quote-marked
                // and passed as parameter 0 of a project-security template, with the login as
                // parameter 1. The criterion SQL thus ends up nested inside it. The non-criterion
                // branch passed its project-security filter as a template parameter instead. A
                // show flag other than 0 or 1 leaves both queries unwrapped.
                if (iEnableProjectsecurity == 1 && iCustomCriteriaId != -1 && iCustomCriteriaId != 6 && iCustomCriteriaId != 11)
                {
                  sParms = new List<string>();
                  sParms2 = new List<string>();
                  sParms.Add(sSQL.Replace(@"'", "*_NCS_SINGLE_QUOTES_*"));
                  sParms.Add(moBaton.msLoginName);
                  sParms2.Add(sSQLForCount.Replace(@"'", "*_NCS_SINGLE_QUOTES_*"));
                  sParms2.Add(moBaton.msLoginName);
                  if (iShowProjectDependentDocs == 1)
                  {
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.DocumentsWithIndependentDocuments, sParms);
                    sSQLForCount = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.DocumentsWithIndependentDocuments, sParms2);
                  }
                  else if (iShowProjectDependentDocs == 0)
                  {
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.DocumentsWithProjectSecurity, sParms);
                    sSQLForCount = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.DocumentsWithProjectSecurity, sParms2);
                  }
                }

                // A grouped count counts ITEM_ID per combination of the grouping fields over the
                // distinct rows. Fields STATUS and REV give SELECT  STATUS,REV ,COUNT(ITEM_ID) AS
                // GROUPED_COUNT FROM (...)G GROUP BY STATUS,REV. With a field list, the inner
                // query first goes through FilterFields with that list.
                if (sCountGroupFields != null && sCountGroupFields.Count > 0)
                {
                  sGroupFields = string.Join(",", sCountGroupFields);
                  if (sFieldList.Length > 0)
                    sGridtotalCount = "SELECT  " + sGroupFields + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), 0, "") + ")G GROUP BY " + sGroupFields;
                  else
                    sGridtotalCount = "SELECT " + sGroupFields + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ")G GROUP BY " + sGroupFields;
                }

                // Without a field list every template column is returned. A paged request numbers
                // rows with ROW_NUMBER over the sort fields, with ITEM_ID added to break ties. It
                // then hands the numbered query to MakePageWise with iRowCount and iPageNumber,
                // and orders the result with MakeOrder.
                if (sFieldList.Length == 0)
                {
                  if (iPageNumber > 0)
                  {
                    if (iCustomCriteriaId != 11)
                    {
                      // Default sort when the caller gave none: LAST_EDITED_ON DESC for a paged
                      // request, but CREATED_ON DESC for the unpaged one below.
                      if (sOrderByFields.Length == 0)
                        sOrderByFields = " LAST_EDITED_ON DESC";
                      sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + " ,ITEM_ID) AS ROWNUM,* FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields));
                    }
                    else
                    {
                      // System criterion 11 sorts by SEND_ON by default and breaks ties on
                      // OBJECT_ID instead of ITEM_ID.
                      if (sOrderByFields.Length == 0)
                        sOrderByFields = " SEND_ON DESC";
                      sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + " ,OBJECT_ID) AS ROWNUM,* FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields));
                    }
                  }
                  else if (iCustomCriteriaId != 11)
                  {
                    if (sOrderByFields.Length == 0)
                      sOrderByFields = " CREATED_ON DESC";
                    // Without paging, iRowCount goes to MakeDistinct, and the distinct set is
                    // ordered by MakeOrder.
                    sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQL, iRowCount, ""), sOrderByFields));
                  }
                  else
                  {
                    if (sOrderByFields.Length == 0)
                      sOrderByFields = " SEND_ON DESC";
                    sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQL, iRowCount, ""), sOrderByFields));
                  }
                }
                else
                {
                  // With a field list, GetTaskDelayFields rewrites it first. A default sort column
                  // missing from the caller's list is then appended so the ORDER BY can refer to
                  // it.
                  sFieldList = wbs.GetTaskDelayFields(sFieldList);
                  if (iPageNumber > 0)
                  {
                    if (iCustomCriteriaId != 11)
                    {
                      if (sOrderByFields.Length == 0)
                      {
                        sOrderByFields = " LAST_EDITED_ON DESC";
                        if (!arrFieldList.Contains("LAST_EDITED_ON"))
                          sFieldList = sFieldList + ",LAST_EDITED_ON";
                      }

                      // With summary chars, the temp table is filled from the document fields
                      // only. The paged select then reads the temp table joined to
                      // CUSTOM_DOC_CHAR_DETAILS to add the summary columns per item. Because
                      // sFieldList is reassigned here, the temp table receives exactly the
                      // caller's non-summary entries.
                      if (sFieldListSummary.Length > 0)
                      {
                        sFieldList = sFieldListDocument;
                        // One statement string holds three steps run in order: drop any old temp
                        // table, SELECT DISTINCT INTO the temp table, then the numbered, paged and
                        // ordered select from it.
                        sStatements.Add(sTempIdocQuery + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), 0, " INTO " + sTempIdoc) + ";" + CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + " ,ITEM_ID) AS ROWNUM,* FROM (" + "SELECT " + sFieldListSummaryField + " FROM " + sFieldListSummaryFrom + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields));
                      }
                      else
                      {
                        // Without summary chars, the paged select reads the temp table as it is.
                        sStatements.Add(sTempIdocQuery + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), 0, " INTO " + sTempIdoc) + ";" + CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + " ,ITEM_ID) AS ROWNUM,* FROM (" + "SELECT * FROM " + sTempIdoc + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields));
                      }
                      // Marks that the count must come from the temp table, whose count statement
                      // also drops it.
                      bExecTempDB = true;
                    }
                    else
                    {
                      // Criterion 11 follows the same temp-table path, but defaults to SEND_ON
                      // DESC and appends SEND_ON when missing. Without summary chars it breaks
                      // ties on OBJECT_ID; with them it still ties on ITEM_ID from the joined temp
                      // rows.
                      if (sOrderByFields.Length == 0)
                      {
                        sOrderByFields = " SEND_ON DESC";
                        if (!arrFieldList.Contains("SEND_ON"))
                          sFieldList = sFieldList + ",SEND_ON";
                      }

                      if (sFieldListSummary.Length > 0)
                      {
                        sFieldList = sFieldListDocument;
                        sStatements.Add(sTempIdocQuery + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), 0, " INTO " + sTempIdoc) + ";" + CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + " ,ITEM_ID) AS ROWNUM,* FROM (" + "SELECT " + sFieldListSummaryField + " FROM " + sFieldListSummaryFrom + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields));
                      }
                      else
                      {
                        sStatements.Add(sTempIdocQuery + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), 0, " INTO " + sTempIdoc) + ";" + CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + " ,OBJECT_ID) AS ROWNUM,* FROM (" + "SELECT * FROM " + sTempIdoc + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields));
                      }
                      bExecTempDB = true;
                    }
                  }
                  else if (iCustomCriteriaId != 11)
                  {
                    // Unpaged with a field list uses no temp table. The filtered, distinct query
                    // is ordered directly, defaulting to CREATED_ON DESC, or to SEND_ON DESC for
                    // criterion 11.
                    if (sOrderByFields.Length == 0)
                    {
                      sOrderByFields = " CREATED_ON DESC";
                      if (!arrFieldList.Contains("CREATED_ON"))
                        sFieldList = sFieldList + ",CREATED_ON";
                    }
                    sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), iRowCount, ""), sOrderByFields));
                  }
                  else
                  {
                    if (sOrderByFields.Length == 0)
                    {
                      sOrderByFields = " SEND_ON DESC";
                      if (!arrFieldList.Contains("SEND_ON"))
                        sFieldList = sFieldList + ",SEND_ON";
                    }
                    sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), iRowCount, ""), sOrderByFields));
                  }
                }

                // The count statement is added last, so it becomes the table after the rows. The
                // temp-table path counts the table it has just filled. Otherwise the count query
                // goes through MakeDistinct with -1, and its select list becomes COUNT(1)
                // TOTAL_COUNT.
                if (bGetCount)
                {
                  if (bExecTempDB)
                  {
                    sStatements.Add(sTempIdocCountQuery);
                  }
                  else
                  {
                    sStatements.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sSQLForCount, -1, ""), "COUNT(1) TOTAL_COUNT"));
                  }
                }
              }
              else if (iSubTYpe == CEnumerator.PersonalFolder.DocumentSubType.DOC_ACCCES.AsInteger())
              {
                // DOC_ACCCES sub type. The extras are the plain char list, with no area levels or
                // summary split. After the view-mode pair come the GEN_USER system field id, the
                // sub type id and the quote-marked origin condition.
                sParms = new List<string>();
                sExtraCondition = "1=0";
                sParms.Add(sCharList);
                sParms.Add(iFolderID.ToString());
                // Here an empty rule always becomes 1=0, whether or not a system criterion is set.
                if (sInternalQuery.Length == 0)
                  sInternalQuery = sExtraCondition;
                if (iViewMode == 0)
                {
                  sParms.Add(sInternalQuery);
                  sParms.Add(iFolderID.ToString());
                }
                else if (iViewMode == 2)
                {
                  sParms.Add(sInternalQuery);
                  sParms.Add("-1");
                }
                else if (iViewMode == 1)
                {
                  sParms.Add(sExtraCondition);
                  sParms.Add(iFolderID.ToString());
                }
                else if (iViewMode == 3)
                {
                  sParms.Add(sExtraCondition);
                  sParms.Add("-1");
                }
                sParms.Add(CEnumerator.SysFieldsOfCustomChars.GEN_USER.AsInteger().ToString());
                sParms.Add(CEnumerator.PersonalFolder.DocumentSubType.DOC_ACCCES.AsInteger().ToString());
                sParms.Add(sOriginCondition.Replace(@"'", "*_NCS_SINGLE_QUOTES_*"));

                if (iCustomCriteriaId != -1)
                {
                  // The criterion builder gets an empty filter in this branch. The wrapped filter
                  // is appended only in the non-criterion branch below.
                  if (GetCustomPersonalFolderSQL(iCustomCriteriaId, sTop, sParms, ref columnsList, "") == CEnumerator.ReturnCode.Success)
                  {
                    if (columnsList.Count > 0)
                      sSQL = columnsList[0];

                    if (columnsList.Count > 1)
                      sSQLForCount = columnsList[1];
                  }
                }
                else
                {
                  // The user id is added last for GetColumnInTempTable. After index 0 is dropped,
                  // the rule sits at index 1 and is quote-marked again, and the remaining list,
                  // user id included, feeds the count template.
                  sParms.Add(moBaton.iUserId.ToString());
                  sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetColumnInTempTable, sParms);

                  sParms.RemoveAt(0);
                  sParms[1] = sParms[1].Replace(@"'", "*_NCS_SINGLE_QUOTES_*");

                  sSQLForCount = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetFoldersColumnInTempTable, sParms);

                  sSQL += sFilterCondition;
                  sSQLForCount += sFilterCondition;
                }

                // Unlike sub type 0, both the criterion and template queries are wrapped in the
                // document project-security templates here, whatever the criterion id.
                if (iEnableProjectsecurity == 1)
                {
                  sParms = new List<string>();
                  sParms2 = new List<string>();
                  sParms.Add(sSQL.Replace(@"'", "*_NCS_SINGLE_QUOTES_*"));
                  sParms.Add(moBaton.msLoginName);
                  sParms2.Add(sSQLForCount.Replace(@"'", "*_NCS_SINGLE_QUOTES_*"));
                  sParms2.Add(moBaton.msLoginName);
                  if (iShowProjectDependentDocs == 1)
                  {
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.DocumentsWithIndependentDocuments, sParms);
                    sSQLForCount = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.DocumentsWithIndependentDocuments, sParms2);
                  }
                  else if (iShowProjectDependentDocs == 0)
                  {
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.DocumentsWithProjectSecurity, sParms);
                    sSQLForCount = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.DocumentsWithProjectSecurity, sParms2);
                  }
                }

                if (sCountGroupFields != null && sCountGroupFields.Count > 0)
                {
                  sGroupFields = string.Join(",", sCountGroupFields);
                  if (sFieldList.Length > 0)
                    sGridtotalCount = "SELECT  " + sGroupFields + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), 0, "") + ")G GROUP BY " + sGroupFields;
                  else
                    sGridtotalCount = "SELECT " + sGroupFields + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ")G GROUP BY " + sGroupFields;
                }

                // Every path of this sub type defaults to CREATED_ON DESC and breaks ties on
                // ITEM_ID. None uses the temp table, so the count always comes from the count
                // query.
                if (sFieldList.Length == 0)
                {
                  if (iPageNumber > 0)
                  {
                    if (sOrderByFields.Length == 0)
                      sOrderByFields = " CREATED_ON DESC";
                    sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + " ,ITEM_ID) AS ROWNUM,* FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields));
                  }
                  else
                  {
                    if (sOrderByFields.Length == 0)
                      sOrderByFields = " CREATED_ON DESC";
                    sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQL, iRowCount, ""), sOrderByFields));
                  }
                }
                else if (iPageNumber > 0)
                {
                  if (sOrderByFields.Length == 0)
                  {
                    sOrderByFields = " CREATED_ON DESC";
                    if (!arrFieldList.Contains("CREATED_ON"))
                      sFieldList = sFieldList + ",CREATED_ON";
                  }
                  sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + " ,ITEM_ID) AS ROWNUM,* FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), 0, "") + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields));
                }
                else
                {
                  if (sOrderByFields.Length == 0)
                  {
                    sOrderByFields = " CREATED_ON DESC";
                    if (!arrFieldList.Contains("CREATED_ON"))
                      sFieldList = sFieldList + ",CREATED_ON";
                  }
                  sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), iRowCount, ""), sOrderByFields));
                }

                // Added only when bGetCount is set, giving a rows table followed by a one-row
                // TOTAL_COUNT table.
                if (bGetCount)
                  sStatements.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sSQLForCount, -1, ""), "COUNT(1) TOTAL_COUNT"));
              }
              else if (iSubTYpe == CEnumerator.PersonalFolder.DocumentSubType.DISCIPLINE_INFO.AsInteger())
              {
                // DISCIPLINE_INFO repeats the DOC_ACCCES build step for step; only the two
                // identifying parameters below differ.
                sParms = new List<string>();
                sExtraCondition = "1=0";
                sParms.Add(sCharList);
                sParms.Add(iFolderID.ToString());
                if (sInternalQuery.Length == 0)
                  sInternalQuery = sExtraCondition;
                if (iViewMode == 0)
                {
                  sParms.Add(sInternalQuery);
                  sParms.Add(iFolderID.ToString());
                }
                else if (iViewMode == 2)
                {
                  sParms.Add(sInternalQuery);
                  sParms.Add("-1");
                }
                else if (iViewMode == 1)
                {
                  sParms.Add(sExtraCondition);
                  sParms.Add(iFolderID.ToString());
                }
                else if (iViewMode == 3)
                {
                  sParms.Add(sExtraCondition);
                  sParms.Add("-1");
                }
                // The GEN_DISP system field id and this sub type's id are the values that separate
                // this branch from the DOC_ACCCES branch.
                sParms.Add(CEnumerator.SysFieldsOfCustomChars.GEN_DISP.AsInteger().ToString());
                sParms.Add(CEnumerator.PersonalFolder.DocumentSubType.DISCIPLINE_INFO.AsInteger().ToString());
                sParms.Add(sOriginCondition.Replace(@"'", "*_NCS_SINGLE_QUOTES_*"));

                if (iCustomCriteriaId != -1)
                {
                  if (GetCustomPersonalFolderSQL(iCustomCriteriaId, sTop, sParms, ref columnsList, "") == CEnumerator.ReturnCode.Success)
                  {
                    if (columnsList.Count > 0)
                      sSQL = columnsList[0];

                    if (columnsList.Count > 1)
                      sSQLForCount = columnsList[1];
                  }
                }
                else
                {
                  sParms.Add(moBaton.iUserId.ToString());
                  // Same templates and same reshaping as DOC_ACCCES: user id last, index 0
                  // dropped, rule quote-marked at index 1, then the count template.
                  sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetColumnInTempTable, sParms);

                  sParms.RemoveAt(0);
                  sParms[1] = sParms[1].Replace(@"'", "*_NCS_SINGLE_QUOTES_*");

                  sSQLForCount = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetFoldersColumnInTempTable, sParms);

                  sSQL += sFilterCondition;
                  sSQLForCount += sFilterCondition;
                }

                // Wrapped in the document project-security templates whenever project security is
                // on. A show flag that is neither 0 nor 1 leaves the queries as built.
                if (iEnableProjectsecurity == 1)
                {
                  sParms = new List<string>();
                  sParms2 = new List<string>();
                  sParms.Add(sSQL.Replace(@"'", "*_NCS_SINGLE_QUOTES_*"));
                  sParms.Add(moBaton.msLoginName);
                  sParms2.Add(sSQLForCount.Replace(@"'", "*_NCS_SINGLE_QUOTES_*"));
                  sParms2.Add(moBaton.msLoginName);
                  if (iShowProjectDependentDocs == 1)
                  {
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.DocumentsWithIndependentDocuments, sParms);
                    sSQLForCount = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.DocumentsWithIndependentDocuments, sParms2);
                  }
                  else if (iShowProjectDependentDocs == 0)
                  {
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.DocumentsWithProjectSecurity, sParms);
                    sSQLForCount = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.DocumentsWithProjectSecurity, sParms2);
                  }
                }

                if (sCountGroupFields != null && sCountGroupFields.Count > 0)
                {
                  sGroupFields = string.Join(",", sCountGroupFields);
                  if (sFieldList.Length > 0)
                    sGridtotalCount = "SELECT  " + sGroupFields + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), 0, "") + ")G GROUP BY " + sGroupFields;
                  else
                    sGridtotalCount = "SELECT " + sGroupFields + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ")G GROUP BY " + sGroupFields;
                }

                // Defaults to CREATED_ON DESC with an ITEM_ID tie-breaker on every path, appending
                // CREATED_ON to a field list that lacks it.
                if (sFieldList.Length == 0)
                {
                  if (iPageNumber > 0)
                  {
                    if (sOrderByFields.Length == 0)
                      sOrderByFields = " CREATED_ON DESC";
                    sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + " ,ITEM_ID) AS ROWNUM,* FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields));
                  }
                  else
                  {
                    if (sOrderByFields.Length == 0)
                      sOrderByFields = " CREATED_ON DESC";
                    sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQL, iRowCount, ""), sOrderByFields));
                  }
                }
                else if (iPageNumber > 0)
                {
                  if (sOrderByFields.Length == 0)
                  {
                    sOrderByFields = " CREATED_ON DESC";
                    if (!arrFieldList.Contains("CREATED_ON"))
                      sFieldList = sFieldList + ",CREATED_ON";
                  }
                  sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + " ,ITEM_ID) AS ROWNUM,* FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), 0, "") + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields));
                }
                else
                {
                  if (sOrderByFields.Length == 0)
                  {
                    sOrderByFields = " CREATED_ON DESC";
                    if (!arrFieldList.Contains("CREATED_ON"))
                      sFieldList = sFieldList + ",CREATED_ON";
                  }
                  sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), iRowCount, ""), sOrderByFields));
                }

                if (bGetCount)
                  sStatements.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sSQLForCount, -1, ""), "COUNT(1) TOTAL_COUNT"));
              }
              else if (iSubTYpe == CEnumerator.PersonalFolder.DocumentSubType.JOB_HOLDER_INFO.AsInteger())
              {
                // JOB_HOLDER_INFO repeats the same build, told apart by the GEN_JHOLDER system
                // field id and its own sub type id.
                sParms = new List<string>();
                sExtraCondition = "1=0";
                sParms.Add(sCharList);
                sParms.Add(iFolderID.ToString());
                if (sInternalQuery.Length == 0)
                  sInternalQuery = sExtraCondition;
                if (iViewMode == 0)
                {
                  sParms.Add(sInternalQuery);
                  sParms.Add(iFolderID.ToString());
                }
                else if (iViewMode == 2)
                {
                  sParms.Add(sInternalQuery);
                  sParms.Add("-1");
                }
                else if (iViewMode == 1)
                {
                  sParms.Add(sExtraCondition);
                  sParms.Add(iFolderID.ToString());
                }
                else if (iViewMode == 3)
                {
                  sParms.Add(sExtraCondition);
                  sParms.Add("-1");
                }
                // These two ids are the only parameters that differ from the other temp-table sub
                // types.
                sParms.Add(CEnumerator.SysFieldsOfCustomChars.GEN_JHOLDER.AsInteger().ToString());
                sParms.Add(CEnumerator.PersonalFolder.DocumentSubType.JOB_HOLDER_INFO.AsInteger().ToString());
                sParms.Add(sOriginCondition.Replace(@"'", "*_NCS_SINGLE_QUOTES_*"));

                if (iCustomCriteriaId != -1)
                {
                  if (GetCustomPersonalFolderSQL(iCustomCriteriaId, sTop, sParms, ref columnsList, "") == CEnumerator.ReturnCode.Success)
                  {
                    if (columnsList.Count > 0)
                      sSQL = columnsList[0];

                    if (columnsList.Count > 1)
                      sSQLForCount = columnsList[1];
                  }
                }
                else
                {
                  sParms.Add(moBaton.iUserId.ToString());
                  // User id last for GetColumnInTempTable; the list minus index 0 then feeds
                  // GetFoldersColumnInTempTable for the count.
                  sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetColumnInTempTable, sParms);

                  sParms.RemoveAt(0);
                  sParms[1] = sParms[1].Replace(@"'", "*_NCS_SINGLE_QUOTES_*");

                  sSQLForCount = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetFoldersColumnInTempTable, sParms);

                  sSQL += sFilterCondition;
                  sSQLForCount += sFilterCondition;
                }

                // Same document project-security wrapping as the other sub types, chosen by the
                // show flag.
                if (iEnableProjectsecurity == 1)
                {
                  sParms = new List<string>();
                  sParms2 = new List<string>();
                  sParms.Add(sSQL.Replace(@"'", "*_NCS_SINGLE_QUOTES_*"));
                  sParms.Add(moBaton.msLoginName);
                  sParms2.Add(sSQLForCount.Replace(@"'", "*_NCS_SINGLE_QUOTES_*"));
                  sParms2.Add(moBaton.msLoginName);
                  if (iShowProjectDependentDocs == 1)
                  {
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.DocumentsWithIndependentDocuments, sParms);
                    sSQLForCount = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.DocumentsWithIndependentDocuments, sParms2);
                  }
                  else if (iShowProjectDependentDocs == 0)
                  {
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.DocumentsWithProjectSecurity, sParms);
                    sSQLForCount = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.DocumentsWithProjectSecurity, sParms2);
                  }
                }

                if (sCountGroupFields != null && sCountGroupFields.Count > 0)
                {
                  sGroupFields = string.Join(",", sCountGroupFields);
                  if (sFieldList.Length > 0)
                    sGridtotalCount = "SELECT  " + sGroupFields + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), 0, "") + ")G GROUP BY " + sGroupFields;
                  else
                    sGridtotalCount = "SELECT " + sGroupFields + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ")G GROUP BY " + sGroupFields;
                }

                // Sort defaults and row numbering match the other temp-table sub types: CREATED_ON
                // DESC, with ties broken on ITEM_ID.
                if (sFieldList.Length == 0)
                {
                  if (iPageNumber > 0)
                  {
                    if (sOrderByFields.Length == 0)
                      sOrderByFields = " CREATED_ON DESC";
                    sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + " ,ITEM_ID) AS ROWNUM,* FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields));
                  }
                  else
                  {
                    if (sOrderByFields.Length == 0)
                      sOrderByFields = " CREATED_ON DESC";
                    sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQL, iRowCount, ""), sOrderByFields));
                  }
                }
                else if (iPageNumber > 0)
                {
                  if (sOrderByFields.Length == 0)
                  {
                    sOrderByFields = " CREATED_ON DESC";
                    if (!arrFieldList.Contains("CREATED_ON"))
                      sFieldList = sFieldList + ",CREATED_ON";
                  }
                  sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + " ,ITEM_ID) AS ROWNUM,* FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), 0, "") + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields));
                }
                else
                {
                  if (sOrderByFields.Length == 0)
                  {
                    sOrderByFields = " CREATED_ON DESC";
                    if (!arrFieldList.Contains("CREATED_ON"))
                      sFieldList = sFieldList + ",CREATED_ON";
                  }
                  sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), iRowCount, ""), sOrderByFields));
                }

                if (bGetCount)
                  sStatements.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sSQLForCount, -1, ""), "COUNT(1) TOTAL_COUNT"));
              }
              else if (iSubTYpe == CEnumerator.PersonalFolder.DocumentSubType.CONTRACT_INFO.AsInteger())
              {
                // CONTRACT_INFO repeats the same build, told apart by the GEN_CT system field id
                // and its own sub type id.
                sParms = new List<string>();
                sExtraCondition = "1=0";
                sParms.Add(sCharList);
                sParms.Add(iFolderID.ToString());
                if (sInternalQuery.Length == 0)
                  sInternalQuery = sExtraCondition;
                if (iViewMode == 0)
                {
                  sParms.Add(sInternalQuery);
                  sParms.Add(iFolderID.ToString());
                }
                else if (iViewMode == 2)
                {
                  sParms.Add(sInternalQuery);
                  sParms.Add("-1");
                }
                else if (iViewMode == 1)
                {
                  sParms.Add(sExtraCondition);
                  sParms.Add(iFolderID.ToString());
                }
                else if (iViewMode == 3)
                {
                  sParms.Add(sExtraCondition);
                  sParms.Add("-1");
                }
                // Origin condition last before the branch split, quote-marked like every nested
                // fragment.
                sParms.Add(CEnumerator.SysFieldsOfCustomChars.GEN_CT.AsInteger().ToString());
                sParms.Add(CEnumerator.PersonalFolder.DocumentSubType.CONTRACT_INFO.AsInteger().ToString());
                sParms.Add(sOriginCondition.Replace(@"'", "*_NCS_SINGLE_QUOTES_*"));

                if (iCustomCriteriaId != -1)
                {
                  if (GetCustomPersonalFolderSQL(iCustomCriteriaId, sTop, sParms, ref columnsList, "") == CEnumerator.ReturnCode.Success)
                  {
                    if (columnsList.Count > 0)
                      sSQL = columnsList[0];

                    if (columnsList.Count > 1)
                      sSQLForCount = columnsList[1];
                  }
                }
                else
                {
                  sParms.Add(moBaton.iUserId.ToString());
                  sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetColumnInTempTable, sParms);

                  sParms.RemoveAt(0);
                  sParms[1] = sParms[1].Replace(@"'", "*_NCS_SINGLE_QUOTES_*");

                  sSQLForCount = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetFoldersColumnInTempTable, sParms);

                  sSQL += sFilterCondition;
                  sSQLForCount += sFilterCondition;
                }

                // Document project-security wrapping as in the sibling sub types.
                if (iEnableProjectsecurity == 1)
                {
                  sParms = new List<string>();
                  sParms2 = new List<string>();
                  sParms.Add(sSQL.Replace(@"'", "*_NCS_SINGLE_QUOTES_*"));
                  sParms.Add(moBaton.msLoginName);
                  sParms2.Add(sSQLForCount.Replace(@"'", "*_NCS_SINGLE_QUOTES_*"));
                  sParms2.Add(moBaton.msLoginName);
                  if (iShowProjectDependentDocs == 1)
                  {
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.DocumentsWithIndependentDocuments, sParms);
                    sSQLForCount = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.DocumentsWithIndependentDocuments, sParms2);
                  }
                  else if (iShowProjectDependentDocs == 0)
                  {
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.DocumentsWithProjectSecurity, sParms);
                    sSQLForCount = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.DocumentsWithProjectSecurity, sParms2);
                  }
                }

                if (sCountGroupFields != null && sCountGroupFields.Count > 0)
                {
                  sGroupFields = string.Join(",", sCountGroupFields);
                  if (sFieldList.Length > 0)
                    sGridtotalCount = "SELECT  " + sGroupFields + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), 0, "") + ")G GROUP BY " + sGroupFields;
                  else
                    sGridtotalCount = "SELECT " + sGroupFields + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ")G GROUP BY " + sGroupFields;
                }

                // CREATED_ON DESC is the default on every path of this sub type.
                if (sFieldList.Length == 0)
                {
                  if (iPageNumber > 0)
                  {
                    if (sOrderByFields.Length == 0)
                      sOrderByFields = " CREATED_ON DESC";
                    sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + " ,ITEM_ID) AS ROWNUM,* FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields));
                  }
                  else
                  {
                    if (sOrderByFields.Length == 0)
                      sOrderByFields = " CREATED_ON DESC";
                    sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQL, iRowCount, ""), sOrderByFields));
                  }
                }
                else if (iPageNumber > 0)
                {
                  if (sOrderByFields.Length == 0)
                  {
                    sOrderByFields = " CREATED_ON DESC";
                    if (!arrFieldList.Contains("CREATED_ON"))
                      sFieldList = sFieldList + ",CREATED_ON";
                  }
                  sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + " ,ITEM_ID) AS ROWNUM,* FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), 0, "") + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields));
                }
                else
                {
                  if (sOrderByFields.Length == 0)
                  {
                    sOrderByFields = " CREATED_ON DESC";
                    if (!arrFieldList.Contains("CREATED_ON"))
                      sFieldList = sFieldList + ",CREATED_ON";
                  }
                  sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), iRowCount, ""), sOrderByFields));
                }

                if (bGetCount)
                  sStatements.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sSQLForCount, -1, ""), "COUNT(1) TOTAL_COUNT"));
              }
              else if (iSubTYpe == CEnumerator.PersonalFolder.TransactionPersonalFolder.Outgoing.AsInteger())
              {
                // Outgoing transaction sub type. Each char is selected twice: once from
                // CUSTOM_OBJECT_CHAR_DETAILS and once from MAIN_DOC_COCD under a MAIN_DOC_ prefix.
                sParms = new List<string>();
                sExtraCondition = "1=0";

                if (sCharList.Length > 0)
                {
                  if (sCharList.StartsWith(","))
                    sCharList = sCharList.TrimStart(',');

                  sParms.Add("," + string.Join(",", sCharList.Split(',').Select(c => "CUSTOM_OBJECT_CHAR_DETAILS." + c).ToArray()) + ","
                  + string.Join(",", sCharList.Split(',').Select(c => "MAIN_DOC_COCD." + c + " MAIN_DOC_" + c).ToArray()));
                }
                else
                {
                  // An empty char list is passed as it is and adds no columns.
                  sParms.Add(sCharList);
                }
                sParms.Add(iFolderID.ToString());
                if (sInternalQuery.Length == 0)
                  sInternalQuery = sExtraCondition;
                if (iViewMode == 0)
                {
                  sParms.Add(sInternalQuery);
                  sParms.Add(iFolderID.ToString());
                }
                else if (iViewMode == 2)
                {
                  sParms.Add(sInternalQuery);
                  sParms.Add("-1");
                }
                else if (iViewMode == 1)
                {
                  sParms.Add(sExtraCondition);
                  sParms.Add(iFolderID.ToString());
                }
                else if (iViewMode == 3)
                {
                  sParms.Add(sExtraCondition);
                  sParms.Add("-1");
                }
                // Instead of a system field id, this branch passes the LINK_OUT grid type and the
                // Outgoing sub type id, followed by the origin condition.
                sParms.Add(CEnumerator.PersonalFolder.GridType.LINK_OUT.AsInteger().ToString());
                sParms.Add(CEnumerator.PersonalFolder.TransactionPersonalFolder.Outgoing.AsInteger().ToString());
                sParms.Add(sOriginCondition.Replace(@"'", "*_NCS_SINGLE_QUOTES_*"));

                if (iCustomCriteriaId != -1)
                {
                  if (GetCustomPersonalFolderSQL(iCustomCriteriaId, sTop, sParms, ref columnsList, "") == CEnumerator.ReturnCode.Success)
                  {
                    if (columnsList.Count > 0)
                      sSQL = columnsList[0];

                    if (columnsList.Count > 1)
                      sSQLForCount = columnsList[1];
                  }
                }
                else
                {
                  // No user id is added here. GetValuesForTransOut takes the list as built; after
                  // index 0 is dropped and the rule re-marked, the count template takes the rest.
                  sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetValuesForTransOut, sParms);

                  sParms.RemoveAt(0);
                  sParms[1] = sParms[1].Replace(@"'", "*_NCS_SINGLE_QUOTES_*");

                  sSQLForCount = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetValuesForTransOutForCount, sParms);

                  sSQL += sFilterCondition;
                  sSQLForCount += sFilterCondition;
                }

                // Document project-security wrapping, chosen by the show flag.
                if (iEnableProjectsecurity == 1)
                {
                  sParms = new List<string>();
                  sParms2 = new List<string>();
                  sParms.Add(sSQL.Replace(@"'", "*_NCS_SINGLE_QUOTES_*"));
                  sParms.Add(moBaton.msLoginName);
                  sParms2.Add(sSQLForCount.Replace(@"'", "*_NCS_SINGLE_QUOTES_*"));
                  sParms2.Add(moBaton.msLoginName);
                  if (iShowProjectDependentDocs == 1)
                  {
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.DocumentsWithIndependentDocuments, sParms);
                    sSQLForCount = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.DocumentsWithIndependentDocuments, sParms2);
                  }
                  else if (iShowProjectDependentDocs == 0)
                  {
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.DocumentsWithProjectSecurity, sParms);
                    sSQLForCount = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.DocumentsWithProjectSecurity, sParms2);
                  }
                }

                if (sCountGroupFields != null && sCountGroupFields.Count > 0)
                {
                  sGroupFields = string.Join(",", sCountGroupFields);
                  if (sFieldList.Length > 0)
                    sGridtotalCount = "SELECT  " + sGroupFields + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), 0, "") + ")G GROUP BY " + sGroupFields;
                  else
                    sGridtotalCount = "SELECT " + sGroupFields + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ")G GROUP BY " + sGroupFields;
                }

                // CREATED_ON DESC is the default on every path, with ITEM_ID breaking ties on
                // paged requests.
                if (sFieldList.Length == 0)
                {
                  if (iPageNumber > 0)
                  {
                    if (sOrderByFields.Length == 0)
                      sOrderByFields = " CREATED_ON DESC";
                    sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + " ,ITEM_ID) AS ROWNUM,* FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields));
                  }
                  else
                  {
                    if (sOrderByFields.Length == 0)
                      sOrderByFields = " CREATED_ON DESC";
                    sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQL, iRowCount, ""), sOrderByFields));
                  }
                }
                else if (iPageNumber > 0)
                {
                  if (sOrderByFields.Length == 0)
                  {
                    sOrderByFields = " CREATED_ON DESC";
                    if (!arrFieldList.Contains("CREATED_ON"))
                      sFieldList = sFieldList + ",CREATED_ON";
                  }
                  sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + " ,ITEM_ID) AS ROWNUM,* FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), 0, "") + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields));
                }
                else
                {
                  if (sOrderByFields.Length == 0)
                  {
                    sOrderByFields = " CREATED_ON DESC";
                    if (!arrFieldList.Contains("CREATED_ON"))
                      sFieldList = sFieldList + ",CREATED_ON";
                  }
                  sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), iRowCount, ""), sOrderByFields));
                }

                if (bGetCount)
                  sStatements.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sSQLForCount, -1, ""), "COUNT(1) TOTAL_COUNT"));
              }
              else if (iSubTYpe == CEnumerator.PersonalFolder.TransactionPersonalFolder.Incoming.AsInteger())
              {
                // Incoming transaction sub type, built exactly like the outgoing one, including
                // the doubled char columns.
                sParms = new List<string>();
                sExtraCondition = "1=0";

                if (sCharList.Length > 0)
                {
                  if (sCharList.StartsWith(","))
                    sCharList = sCharList.TrimStart(',');

                  // The same rewrite as for outgoing: each char appears once from
                  // CUSTOM_OBJECT_CHAR_DETAILS and once from MAIN_DOC_COCD with a MAIN_DOC_ alias.
                  sParms.Add("," + string.Join(",", sCharList.Split(',').Select(c => "CUSTOM_OBJECT_CHAR_DETAILS." + c).ToArray()) + ","
                  + string.Join(",", sCharList.Split(',').Select(c => "MAIN_DOC_COCD." + c + " MAIN_DOC_" + c).ToArray()));
                }
                else
                {
                  sParms.Add(sCharList);
                }
                sParms.Add(iFolderID.ToString());
                if (sInternalQuery.Length == 0)
                  sInternalQuery = sExtraCondition;
                if (iViewMode == 0)
                {
                  sParms.Add(sInternalQuery);
                  sParms.Add(iFolderID.ToString());
                }
                else if (iViewMode == 2)
                {
                  sParms.Add(sInternalQuery);
                  sParms.Add("-1");
                }
                else if (iViewMode == 1)
                {
                  sParms.Add(sExtraCondition);
                  sParms.Add(iFolderID.ToString());
                }
                else if (iViewMode == 3)
                {
                  sParms.Add(sExtraCondition);
                  sParms.Add("-1");
                }
                // LINK_IN and the Incoming sub type id are the only parameter values that differ
                // from the outgoing branch.
                sParms.Add(CEnumerator.PersonalFolder.GridType.LINK_IN.AsInteger().ToString());
                sParms.Add(CEnumerator.PersonalFolder.TransactionPersonalFolder.Incoming.AsInteger().ToString());
                sParms.Add(sOriginCondition.Replace(@"'", "*_NCS_SINGLE_QUOTES_*"));

                if (iCustomCriteriaId != -1)
                {
                  if (GetCustomPersonalFolderSQL(iCustomCriteriaId, sTop, sParms, ref columnsList, "") == CEnumerator.ReturnCode.Success)
                  {
                    if (columnsList.Count > 0)
                      sSQL = columnsList[0];

                    if (columnsList.Count > 1)
                      sSQLForCount = columnsList[1];
                  }
                }
                else
                {
                  // The row and count templates are the same as for outgoing; the direction comes
                  // entirely from the grid type and sub type parameters above.
                  sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetValuesForTransOut, sParms);

                  sParms.RemoveAt(0);
                  sParms[1] = sParms[1].Replace(@"'", "*_NCS_SINGLE_QUOTES_*");

                  sSQLForCount = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetValuesForTransOutForCount, sParms);

                  sSQL += sFilterCondition;
                  sSQLForCount += sFilterCondition;
                }

                // Document project-security wrapping, chosen by the show flag.
                if (iEnableProjectsecurity == 1)
                {
                  sParms = new List<string>();
                  sParms2 = new List<string>();
                  sParms.Add(sSQL.Replace(@"'", "*_NCS_SINGLE_QUOTES_*"));
                  sParms.Add(moBaton.msLoginName);
                  sParms2.Add(sSQLForCount.Replace(@"'", "*_NCS_SINGLE_QUOTES_*"));
                  sParms2.Add(moBaton.msLoginName);
                  if (iShowProjectDependentDocs == 1)
                  {
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.DocumentsWithIndependentDocuments, sParms);
                    sSQLForCount = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.DocumentsWithIndependentDocuments, sParms2);
                  }
                  else if (iShowProjectDependentDocs == 0)
                  {
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.DocumentsWithProjectSecurity, sParms);
                    sSQLForCount = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.DocumentsWithProjectSecurity, sParms2);
                  }
                }

                if (sCountGroupFields != null && sCountGroupFields.Count > 0)
                {
                  sGroupFields = string.Join(",", sCountGroupFields);
                  if (sFieldList.Length > 0)
                    sGridtotalCount = "SELECT  " + sGroupFields + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), 0, "") + ")G GROUP BY " + sGroupFields;
                  else
                    sGridtotalCount = "SELECT " + sGroupFields + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ")G GROUP BY " + sGroupFields;
                }

                // CREATED_ON DESC is the default on every path, appended to a field list that
                // lacks it.
                if (sFieldList.Length == 0)
                {
                  if (iPageNumber > 0)
                  {
                    if (sOrderByFields.Length == 0)
                      sOrderByFields = " CREATED_ON DESC";
                    sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + " ,ITEM_ID) AS ROWNUM,* FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields));
                  }
                  else
                  {
                    if (sOrderByFields.Length == 0)
                      sOrderByFields = " CREATED_ON DESC";
                    sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQL, iRowCount, ""), sOrderByFields));
                  }
                }
                else if (iPageNumber > 0)
                {
                  if (sOrderByFields.Length == 0)
                  {
                    sOrderByFields = " CREATED_ON DESC";
                    if (!arrFieldList.Contains("CREATED_ON"))
                      sFieldList = sFieldList + ",CREATED_ON";
                  }
                  sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + " ,ITEM_ID) AS ROWNUM,* FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), 0, "") + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields));
                }
                else
                {
                  if (sOrderByFields.Length == 0)
                  {
                    sOrderByFields = " CREATED_ON DESC";
                    if (!arrFieldList.Contains("CREATED_ON"))
                      sFieldList = sFieldList + ",CREATED_ON";
                  }
                  sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), iRowCount, ""), sOrderByFields));
                }

                if (bGetCount)
                  sStatements.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sSQLForCount, -1, ""), "COUNT(1) TOTAL_COUNT"));
              }
              else if (iSubTYpe == CEnumerator.PersonalFolder.DocumentSubType.STATUS_INFORMATION.AsInteger())
              {
                // STATUS_INFORMATION passes only the LINK_STATUS_INFORMATION grid type after the
                // view-mode pair, with no sub type id and no origin condition.
                sParms = new List<string>();
                sExtraCondition = "1=0";
                sParms.Add(sCharList);
                sParms.Add(iFolderID.ToString());
                if (sInternalQuery.Length == 0)
                  sInternalQuery = sExtraCondition;
                if (iViewMode == 0)
                {
                  sParms.Add(sInternalQuery);
                  sParms.Add(iFolderID.ToString());
                }
                else if (iViewMode == 2)
                {
                  sParms.Add(sInternalQuery);
                  sParms.Add("-1");
                }
                else if (iViewMode == 1)
                {
                  sParms.Add(sExtraCondition);
                  sParms.Add(iFolderID.ToString());
                }
                else if (iViewMode == 3)
                {
                  sParms.Add(sExtraCondition);
                  sParms.Add("-1");
                }
                sParms.Add(CEnumerator.PersonalFolder.GridType.LINK_STATUS_INFORMATION.AsInteger().ToString());

                if (iCustomCriteriaId != -1)
                {
                  if (GetCustomPersonalFolderSQL(iCustomCriteriaId, sTop, sParms, ref columnsList, "") == CEnumerator.ReturnCode.Success)
                  {
                    if (columnsList.Count > 0)
                      sSQL = columnsList[0];

                    if (columnsList.Count > 1)
                      sSQLForCount = columnsList[1];
                  }
                }
                else
                {
                  // GetFoldersColumnIntoTempTable builds the row query. The list minus index 0,
                  // with the rule re-marked at index 1, feeds its count counterpart.
                  sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetFoldersColumnIntoTempTable, sParms);

                  sParms.RemoveAt(0);
                  sParms[1] = sParms[1].Replace(@"'", "*_NCS_SINGLE_QUOTES_*");

                  sSQLForCount = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetFoldersColumnIntoTempTableCount, sParms);

                  sSQL += sFilterCondition;
                  sSQLForCount += sFilterCondition;
                }

                // Document project-security wrapping, chosen by the show flag.
                if (iEnableProjectsecurity == 1)
                {
                  sParms = new List<string>();
                  sParms2 = new List<string>();
                  sParms.Add(sSQL.Replace(@"'", "*_NCS_SINGLE_QUOTES_*"));
                  sParms.Add(moBaton.msLoginName);
                  sParms2.Add(sSQLForCount.Replace(@"'", "*_NCS_SINGLE_QUOTES_*"));
                  sParms2.Add(moBaton.msLoginName);
                  if (iShowProjectDependentDocs == 1)
                  {
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.DocumentsWithIndependentDocuments, sParms);
                    sSQLForCount = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.DocumentsWithIndependentDocuments, sParms2);
                  }
                  else if (iShowProjectDependentDocs == 0)
                  {
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.DocumentsWithProjectSecurity, sParms);
                    sSQLForCount = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.DocumentsWithProjectSecurity, sParms2);
                  }
                }

                if (sCountGroupFields != null && sCountGroupFields.Count > 0)
                {
                  sGroupFields = string.Join(",", sCountGroupFields);
                  if (sFieldList.Length > 0)
                    sGridtotalCount = "SELECT  " + sGroupFields + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), 0, "") + ")G GROUP BY " + sGroupFields;
                  else
                    sGridtotalCount = "SELECT " + sGroupFields + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ")G GROUP BY " + sGroupFields;
                }

                // CREATED_ON DESC is the default on every path, with an ITEM_ID tie-breaker when
                // paged.
                if (sFieldList.Length == 0)
                {
                  if (iPageNumber > 0)
                  {
                    if (sOrderByFields.Length == 0)
                      sOrderByFields = " CREATED_ON DESC";
                    sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + " ,ITEM_ID) AS ROWNUM,* FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields));
                  }
                  else
                  {
                    if (sOrderByFields.Length == 0)
                      sOrderByFields = " CREATED_ON DESC";
                    sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQL, iRowCount, ""), sOrderByFields));
                  }
                }
                else if (iPageNumber > 0)
                {
                  if (sOrderByFields.Length == 0)
                  {
                    sOrderByFields = " CREATED_ON DESC";
                    if (!arrFieldList.Contains("CREATED_ON"))
                      sFieldList = sFieldList + ",CREATED_ON";
                  }
                  sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + " ,ITEM_ID) AS ROWNUM,* FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), 0, "") + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields));
                }
                else
                {
                  if (sOrderByFields.Length == 0)
                  {
                    sOrderByFields = " CREATED_ON DESC";
                    if (!arrFieldList.Contains("CREATED_ON"))
                      sFieldList = sFieldList + ",CREATED_ON";
                  }
                  sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), iRowCount, ""), sOrderByFields));
                }

                if (bGetCount)
                  sStatements.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sSQLForCount, -1, ""), "COUNT(1) TOTAL_COUNT"));
              }
              else if (iSubTYpe == CEnumerator.PersonalFolder.DocumentSubType.DELETED_ITEMS.AsInteger())
              {
                // Deleted items take a different parameter shape: first the language-specific
                // OBJECT_TYPE_DESC column name from tools.GetLanguageSpecificField, then a single
                // condition.
                sParms = new List<string>();
                sParms.Add(tools.GetLanguageSpecificField("OBJECT_TYPE_DESC"));
                sExtraCondition = "1=0";
                // The folder rule is ignored here. View mode 0 passes 1=1, modes 1, 2 and 3 pass
                // 1=0, and no folder id goes in at all.
                sInternalQuery = "1=1";
                if (iViewMode == 0)
                  sParms.Add(sInternalQuery);
                else if (iViewMode == 2 || iViewMode == 1 || iViewMode == 3)
                  sParms.Add(sExtraCondition);

                // Every login other than exactly ADMIN sees only items it deleted itself: user 7
                // extends the filter with  AND  ( FID.DELETED_BY=7 ). Since this is added to
                // sFilterCondition, the catch's probe later treats it as part of the filter too.
                if (moBaton.msLoginName != "ADMIN")
                  sFilterCondition = sFilterCondition + " AND " + " ( FID.DELETED_BY=" + moBaton.iUserId.ToString() + " ) ";

                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetDeletedItems, sParms);
                // Dropping the language column leaves only the condition for the count template.
                sParms.RemoveAt(0);
                sSQLForCount = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetDeletedItemsCount, sParms);
                sSQL += sFilterCondition;
                sSQLForCount += sFilterCondition;

                if (sCountGroupFields != null && sCountGroupFields.Count > 0)
                {
                  sGroupFields = string.Join(",", sCountGroupFields);
                  if (sFieldList.Length > 0)
                    sGridtotalCount = "SELECT  " + sGroupFields + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), 0, "") + ")G GROUP BY " + sGroupFields;
                  else
                    sGridtotalCount = "SELECT " + sGroupFields + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ")G GROUP BY " + sGroupFields;
                }

                if (sFieldList.Length == 0)
                {
                  if (iPageNumber > 0)
                  {
                    // Deleted items default to DELETED_ON DESC on every path and get no
                    // project-security wrapping.
                    if (sOrderByFields.Length == 0)
                      sOrderByFields = " DELETED_ON DESC";
                    sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + " ,ITEM_ID) AS ROWNUM,* FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields));
                  }
                  else
                  {
                    if (sOrderByFields.Length == 0)
                      sOrderByFields = " DELETED_ON DESC";
                    sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQL, iRowCount, ""), sOrderByFields));
                  }
                }
                else if (iPageNumber > 0)
                {
                  if (sOrderByFields.Length == 0)
                  {
                    sOrderByFields = " DELETED_ON DESC";
                    if (!arrFieldList.Contains("DELETED_ON"))
                      sFieldList = sFieldList + ",DELETED_ON";
                  }
                  // This paged path numbers rows by the sort fields alone, without the ITEM_ID
                  // tie-breaker that the neighbouring paths add.
                  sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + " ) AS ROWNUM,* FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), 0, "") + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields));
                }
                else
                {
                  if (sOrderByFields.Length == 0)
                  {
                    sOrderByFields = " DELETED_ON DESC";
                    if (!arrFieldList.Contains("DELETED_ON"))
                      sFieldList = sFieldList + ",DELETED_ON";
                  }
                  sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), iRowCount, ""), sOrderByFields));
                }

                if (bGetCount)
                  sStatements.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sSQLForCount, -1, ""), "COUNT(1) TOTAL_COUNT"));
              }
            }
            break;
          // Object type 2 uses the GetOrderItems templates. Its parameters are the char list, the
          // folder id and the view-mode pair.
          case 2:
            {
              sParms = new List<string>();
              sExtraCondition = "1=0";
              sParms.Add(sCharList);
              sParms.Add(iFolderID.ToString());
              if (sInternalQuery.Length == 0)
                sInternalQuery = sExtraCondition;
              if (iViewMode == 0)
              {
                sParms.Add(sInternalQuery);
                sParms.Add(iFolderID.ToString());
              }
              else if (iViewMode == 2)
              {
                sParms.Add(sInternalQuery);
                sParms.Add("-1");
              }
              else if (iViewMode == 1)
              {
                sParms.Add(sExtraCondition);
                sParms.Add(iFolderID.ToString());
              }
              else if (iViewMode == 3)
              {
                sParms.Add(sExtraCondition);
                sParms.Add("-1");
              }

              if (iCustomCriteriaId != -1)
              {
                if (GetCustomPersonalFolderSQL(iCustomCriteriaId, sTop, sParms, ref columnsList, "") == CEnumerator.ReturnCode.Success)
                {
                  if (columnsList.Count > 0)
                    sSQL = columnsList[0];

                  if (columnsList.Count > 1)
                    sSQLForCount = columnsList[1];
                }
              }
              else
              {
                // After the row query, index 0 is dropped, so the rule sits at index 1 for
                // quote-marking. The count template receives folder id, rule, and folder id or -1.
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetOrderItems, sParms);
                sParms.RemoveAt(0);
                sParms[1] = sParms[1].Replace(@"'", "*_NCS_SINGLE_QUOTES_*");
                sSQLForCount = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetOrderItemsCount, sParms);
                sSQL += sFilterCondition;
                sSQLForCount += sFilterCondition;
              }

              if (sCountGroupFields != null && sCountGroupFields.Count > 0)
              {
                sGroupFields = string.Join(",", sCountGroupFields);
                if (sFieldList.Length > 0)
                  sGridtotalCount = "SELECT  " + sGroupFields + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), 0, "") + ")G GROUP BY " + sGroupFields;
                else
                  sGridtotalCount = "SELECT " + sGroupFields + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ")G GROUP BY " + sGroupFields;
              }

              // Type 2 has no project-security step and defaults every path to ITEM_ID DESC,
              // appending ITEM_ID to a field list that lacks it.
              if (sFieldList.Length == 0)
              {
                if (iPageNumber > 0)
                {
                  if (sOrderByFields.Length == 0)
                    sOrderByFields = " ITEM_ID DESC";
                  sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + " ,ITEM_ID) AS ROWNUM,* FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields));
                }
                else
                {
                  if (sOrderByFields.Length == 0)
                    sOrderByFields = " ITEM_ID DESC";
                  sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQL, iRowCount, ""), sOrderByFields));
                }
              }
              else if (iPageNumber > 0)
              {
                if (sOrderByFields.Length == 0)
                {
                  sOrderByFields = " ITEM_ID DESC";
                  if (!arrFieldList.Contains("ITEM_ID"))
                    sFieldList = sFieldList + ",ITEM_ID";
                }
                sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + " ,ITEM_ID) AS ROWNUM,* FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), 0, "") + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields));
              }
              else
              {
                if (sOrderByFields.Length == 0)
                {
                  sOrderByFields = " ITEM_ID DESC";
                  if (!arrFieldList.Contains("ITEM_ID"))
                    sFieldList = sFieldList + ",ITEM_ID";
                }
                sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), iRowCount, ""), sOrderByFields));
              }

              if (bGetCount)
                sStatements.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sSQLForCount, -1, ""), "COUNT(1) TOTAL_COUNT"));
            }
            break;
          // Object type 3 uses the task templates. It is also the type whose final statements get
          // the user name instead of the login name in the tag substitution.
          case 3:
            {
              sParms = new List<string>();
              sExtraCondition = "1=0";
              sParms.Add(sCharList);
              sParms.Add(iFolderID.ToString());
              if (sInternalQuery.Length == 0)
                sInternalQuery = sExtraCondition;
              if (iViewMode == 0)
              {
                sParms.Add(sInternalQuery);
                sParms.Add(iFolderID.ToString());
              }
              else if (iViewMode == 2)
              {
                sParms.Add(sInternalQuery);
                sParms.Add("-1");
              }
              else if (iViewMode == 1)
              {
                sParms.Add(sExtraCondition);
                sParms.Add(iFolderID.ToString());
              }
              else if (iViewMode == 3)
              {
                sParms.Add(sExtraCondition);
                sParms.Add("-1");
              }
              // The login name follows the view-mode pair, and in this case the criterion builder
              // receives the wrapped filter.
              sParms.Add(moBaton.msLoginName);

              if (iCustomCriteriaId != -1)
              {
                if (GetCustomPersonalFolderSQL(iCustomCriteriaId, sTop, sParms, ref columnsList, sFilterCondition) == CEnumerator.ReturnCode.Success)
                {
                  if (columnsList.Count > 0)
                    sSQL = columnsList[0];

                  if (columnsList.Count > 1)
                    sSQLForCount = columnsList[1];
                }
              }
              else
              {
                // The list minus index 0, with the rule re-marked, feeds GetTaskItemsCount; the
                // filter is appended to both queries.
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetTaskItems, sParms);
                sParms.RemoveAt(0);
                sParms[1] = sParms[1].Replace(@"'", "*_NCS_SINGLE_QUOTES_*");
                sSQLForCount = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetTaskItemsCount, sParms);
                sSQL += sFilterCondition;
                sSQLForCount += sFilterCondition;
              }

              // Criterion 15 skips project security. Otherwise the task-specific security
              // templates wrap both queries, chosen by the show flag.
              if (iEnableProjectsecurity == 1 && iCustomCriteriaId != 15)
              {
                sParms = new List<string>();
                sParms2 = new List<string>();
                sParms.Add(sSQL.Replace(@"'", "*_NCS_SINGLE_QUOTES_*"));
                sParms.Add(moBaton.msLoginName);
                sParms2.Add(sSQLForCount.Replace(@"'", "*_NCS_SINGLE_QUOTES_*"));
                sParms2.Add(moBaton.msLoginName);
                if (iShowProjectDependentDocs == 1)
                {
                  sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.TasksWithIndependentDocuments, sParms);
                  sSQLForCount = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.TasksWithIndependentDocuments, sParms2);
                }
                else if (iShowProjectDependentDocs == 0)
                {
                  sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.TasksWithProjectSecurity, sParms);
                  sSQLForCount = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.TasksWithProjectSecurity, sParms2);
                }
              }

              if (sCountGroupFields != null && sCountGroupFields.Count > 0)
              {
                sGroupFields = string.Join(",", sCountGroupFields);
                if (sFieldList.Length > 0)
                  sGridtotalCount = "SELECT  " + sGroupFields + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), 0, "") + ")G GROUP BY " + sGroupFields;
                else
                  sGridtotalCount = "SELECT " + sGroupFields + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ")G GROUP BY " + sGroupFields;
              }

              // Defaults to ITEM_ID DESC on every path, appending ITEM_ID to a field list that
              // lacks it.
              if (sFieldList.Length == 0)
              {
                if (iPageNumber > 0)
                {
                  if (sOrderByFields.Length == 0)
                    sOrderByFields = " ITEM_ID DESC";
                  sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + " ,ITEM_ID) AS ROWNUM,* FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields));
                }
                else
                {
                  if (sOrderByFields.Length == 0)
                    sOrderByFields = " ITEM_ID DESC";
                  sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQL, iRowCount, ""), sOrderByFields));
                }
              }
              else if (iPageNumber > 0)
              {
                if (sOrderByFields.Length == 0)
                {
                  sOrderByFields = " ITEM_ID DESC";
                  if (!arrFieldList.Contains("ITEM_ID"))
                    sFieldList = sFieldList + ",ITEM_ID";
                }
                sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + " ,ITEM_ID) AS ROWNUM,* FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), 0, "") + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields));
              }
              else
              {
                if (sOrderByFields.Length == 0)
                {
                  sOrderByFields = " ITEM_ID DESC";
                  if (!arrFieldList.Contains("ITEM_ID"))
                    sFieldList = sFieldList + ",ITEM_ID";
                }
                sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), iRowCount, ""), sOrderByFields));
              }

              if (bGetCount)
                sStatements.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sSQLForCount, -1, ""), "COUNT(1) TOTAL_COUNT"));
            }
            break;
          // Object type 4 uses the GetIssueItems templates, with the char list, folder id and
          // view-mode pair, and no login parameter.
          case 4:
            {
              sParms = new List<string>();
              sExtraCondition = "1=0";
              sParms.Add(sCharList);
              sParms.Add(iFolderID.ToString());
              if (sInternalQuery.Length == 0)
                sInternalQuery = sExtraCondition;
              if (iViewMode == 0)
              {
                sParms.Add(sInternalQuery);
                sParms.Add(iFolderID.ToString());
              }
              else if (iViewMode == 2)
              {
                sParms.Add(sInternalQuery);
                sParms.Add("-1");
              }
              else if (iViewMode == 1)
              {
                sParms.Add(sExtraCondition);
                sParms.Add(iFolderID.ToString());
              }
              else if (iViewMode == 3)
              {
                sParms.Add(sExtraCondition);
                sParms.Add("-1");
              }

              if (iCustomCriteriaId != -1)
              {
                if (GetCustomPersonalFolderSQL(iCustomCriteriaId, sTop, sParms, ref columnsList, "") == CEnumerator.ReturnCode.Success)
                {
                  if (columnsList.Count > 0)
                    sSQL = columnsList[0];

                  if (columnsList.Count > 1)
                    sSQLForCount = columnsList[1];
                }
              }
              else
              {
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetIssueItems, sParms);
                sParms.RemoveAt(0);
                sParms[1] = sParms[1].Replace(@"'", "*_NCS_SINGLE_QUOTES_*");
                sSQLForCount = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetIssueItemsCount, sParms);
                sSQL += sFilterCondition;
                sSQLForCount += sFilterCondition;
              }

              // The issue-specific security templates wrap both queries, chosen by the show flag.
              if (iEnableProjectsecurity == 1)
              {
                sParms = new List<string>();
                sParms2 = new List<string>();
                sParms.Add(sSQL.Replace(@"'", "*_NCS_SINGLE_QUOTES_*"));
                sParms.Add(moBaton.msLoginName);
                sParms2.Add(sSQLForCount.Replace(@"'", "*_NCS_SINGLE_QUOTES_*"));
                sParms2.Add(moBaton.msLoginName);
                if (iShowProjectDependentDocs == 1)
                {
                  sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.IssuesWithIndependentDocuments, sParms);
                  sSQLForCount = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.IssuesWithIndependentDocuments, sParms2);
                }
                else if (iShowProjectDependentDocs == 0)
                {
                  sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.IssuesWithProjectSecurity, sParms);
                  sSQLForCount = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.IssuesWithProjectSecurity, sParms2);
                }
              }

              if (sCountGroupFields != null && sCountGroupFields.Count > 0)
              {
                sGroupFields = string.Join(",", sCountGroupFields);
                if (sFieldList.Length > 0)
                  sGridtotalCount = "SELECT  " + sGroupFields + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), 0, "") + ")G GROUP BY " + sGroupFields;
                else
                  sGridtotalCount = "SELECT " + sGroupFields + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ")G GROUP BY " + sGroupFields;
              }

              // ITEM_ID DESC is the default on every path.
              if (sFieldList.Length == 0)
              {
                if (iPageNumber > 0)
                {
                  if (sOrderByFields.Length == 0)
                    sOrderByFields = " ITEM_ID DESC";
                  sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + " ,ITEM_ID) AS ROWNUM,* FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields));
                }
                else
                {
                  if (sOrderByFields.Length == 0)
                    sOrderByFields = " ITEM_ID DESC";
                  sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQL, iRowCount, ""), sOrderByFields));
                }
              }
              else if (iPageNumber > 0)
              {
                if (sOrderByFields.Length == 0)
                {
                  sOrderByFields = " ITEM_ID DESC";
                  if (!arrFieldList.Contains("ITEM_ID"))
                    sFieldList = sFieldList + ",ITEM_ID";
                }
                sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + " ,ITEM_ID) AS ROWNUM,* FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), 0, "") + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields));
              }
              else
              {
                if (sOrderByFields.Length == 0)
                {
                  sOrderByFields = " ITEM_ID DESC";
                  if (!arrFieldList.Contains("ITEM_ID"))
                    sFieldList = sFieldList + ",ITEM_ID";
                }
                sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), iRowCount, ""), sOrderByFields));
              }

              if (bGetCount)
                sStatements.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sSQLForCount, -1, ""), "COUNT(1) TOTAL_COUNT"));
            }
            break;
          // Object type 5 uses the GetContactValues templates, with the same four-parameter shape
          // as type 4.
          case 5:
            {
              sParms = new List<string>();
              sExtraCondition = "1=0";
              sParms.Add(sCharList);
              sParms.Add(iFolderID.ToString());
              if (sInternalQuery.Length == 0)
                sInternalQuery = sExtraCondition;
              if (iViewMode == 0)
              {
                sParms.Add(sInternalQuery);
                sParms.Add(iFolderID.ToString());
              }
              else if (iViewMode == 2)
              {
                sParms.Add(sInternalQuery);
                sParms.Add("-1");
              }
              else if (iViewMode == 1)
              {
                sParms.Add(sExtraCondition);
                sParms.Add(iFolderID.ToString());
              }
              else if (iViewMode == 3)
              {
                sParms.Add(sExtraCondition);
                sParms.Add("-1");
              }

              if (iCustomCriteriaId != -1)
              {
                if (GetCustomPersonalFolderSQL(iCustomCriteriaId, sTop, sParms, ref columnsList, "") == CEnumerator.ReturnCode.Success)
                {
                  if (columnsList.Count > 0)
                    sSQL = columnsList[0];

                  if (columnsList.Count > 1)
                    sSQLForCount = columnsList[1];
                }
              }
              else
              {
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetContactValues, sParms);
                sParms.RemoveAt(0);
                sParms[1] = sParms[1].Replace(@"'", "*_NCS_SINGLE_QUOTES_*");
                sSQLForCount = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetContactValuesForCount, sParms);
                sSQL += sFilterCondition;
                sSQLForCount += sFilterCondition;
              }

              // Contacts use a single project-security template, applied whenever project security
              // is on, whatever the show flag.
              if (iEnableProjectsecurity == 1)
              {
                sParms = new List<string>();
                sParms.Add(sSQL.Replace(@"'", "*_NCS_SINGLE_QUOTES_*"));
                sParms.Add(moBaton.msLoginName);
                sParms2 = new List<string>();
                sParms2.Add(sSQLForCount.Replace(@"'", "*_NCS_SINGLE_QUOTES_*"));
                sParms2.Add(moBaton.msLoginName);
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.ContactsWithProjectSecurity, sParms);
                sSQLForCount = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.ContactsWithProjectSecurity, sParms2);
              }

              if (sCountGroupFields != null && sCountGroupFields.Count > 0)
              {
                sGroupFields = string.Join(",", sCountGroupFields);
                if (sFieldList.Length > 0)
                  sGridtotalCount = "SELECT  " + sGroupFields + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), 0, "") + ")G GROUP BY " + sGroupFields;
                else
                  sGridtotalCount = "SELECT " + sGroupFields + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ")G GROUP BY " + sGroupFields;
              }

              // ITEM_ID DESC is the default on every path.
              if (sFieldList.Length == 0)
              {
                if (iPageNumber > 0)
                {
                  if (sOrderByFields.Length == 0)
                    sOrderByFields = " ITEM_ID DESC";
                  sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + " ,ITEM_ID) AS ROWNUM,* FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields));
                }
                else
                {
                  if (sOrderByFields.Length == 0)
                    sOrderByFields = " ITEM_ID DESC";
                  sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQL, iRowCount, ""), sOrderByFields));
                }
              }
              else if (iPageNumber > 0)
              {
                if (sOrderByFields.Length == 0)
                {
                  sOrderByFields = " ITEM_ID DESC";
                  if (!arrFieldList.Contains("ITEM_ID"))
                    sFieldList = sFieldList + ",ITEM_ID";
                }
                sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + " ,ITEM_ID) AS ROWNUM,* FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), 0, "") + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields));
              }
              else
              {
                if (sOrderByFields.Length == 0)
                {
                  sOrderByFields = " ITEM_ID DESC";
                  if (!arrFieldList.Contains("ITEM_ID"))
                    sFieldList = sFieldList + ",ITEM_ID";
                }
                sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), iRowCount, ""), sOrderByFields));
              }

              if (bGetCount)
                sStatements.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sSQLForCount, -1, ""), "COUNT(1) TOTAL_COUNT"));
            }
            break;
          // Object type 6 builds from GetAddressBookValues; its char list was fetched as type 5 in
          // the setup batch.
          case 6:
            {
              sParms = new List<string>();
              sExtraCondition = "1=0";
              sParms.Add(sCharList);
              sParms.Add(iFolderID.ToString());
              if (sInternalQuery.Length == 0)
                sInternalQuery = sExtraCondition;
              if (iViewMode == 0)
              {
                sParms.Add(sInternalQuery);
                sParms.Add(iFolderID.ToString());
              }
              else if (iViewMode == 2)
              {
                sParms.Add(sInternalQuery);
                sParms.Add("-1");
              }
              else if (iViewMode == 1)
              {
                sParms.Add(sExtraCondition);
                sParms.Add(iFolderID.ToString());
              }
              else if (iViewMode == 3)
              {
                sParms.Add(sExtraCondition);
                sParms.Add("-1");
              }

              if (iCustomCriteriaId != -1)
              {
                if (GetCustomPersonalFolderSQL(iCustomCriteriaId, sTop, sParms, ref columnsList, "") == CEnumerator.ReturnCode.Success)
                {
                  if (columnsList.Count > 0)
                    sSQL = columnsList[0];

                  if (columnsList.Count > 1)
                    sSQLForCount = columnsList[1];
                }
              }
              else
              {
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetAddressBookValues, sParms);
                sParms.RemoveAt(0);
                sParms[1] = sParms[1].Replace(@"'", "*_NCS_SINGLE_QUOTES_*");
                sSQLForCount = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetAddressBookValuesForCount, sParms);
                sSQL += sFilterCondition;
                sSQLForCount += sFilterCondition;
              }

              // As with contacts, one security template applies regardless of the show flag.
              if (iEnableProjectsecurity == 1)
              {
                sParms = new List<string>();
                sParms.Add(sSQL.Replace(@"'", "*_NCS_SINGLE_QUOTES_*"));
                sParms.Add(moBaton.msLoginName);
                sParms2 = new List<string>();
                sParms2.Add(sSQLForCount.Replace(@"'", "*_NCS_SINGLE_QUOTES_*"));
                sParms2.Add(moBaton.msLoginName);
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.AddressBookWithProjectSecurity, sParms);
                sSQLForCount = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.AddressBookWithProjectSecurity, sParms2);
              }

              if (sCountGroupFields != null && sCountGroupFields.Count > 0)
              {
                sGroupFields = string.Join(",", sCountGroupFields);
                if (sFieldList.Length > 0)
                  sGridtotalCount = "SELECT  " + sGroupFields + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), 0, "") + ")G GROUP BY " + sGroupFields;
                else
                  sGridtotalCount = "SELECT " + sGroupFields + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ")G GROUP BY " + sGroupFields;
              }

              // ITEM_ID DESC is the default on every path.
              if (sFieldList.Length == 0)
              {
                if (iPageNumber > 0)
                {
                  if (sOrderByFields.Length == 0)
                    sOrderByFields = " ITEM_ID DESC";
                  sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + " ,ITEM_ID) AS ROWNUM,* FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields));
                }
                else
                {
                  if (sOrderByFields.Length == 0)
                    sOrderByFields = " ITEM_ID DESC";
                  sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQL, iRowCount, ""), sOrderByFields));
                }
              }
              else if (iPageNumber > 0)
              {
                if (sOrderByFields.Length == 0)
                {
                  sOrderByFields = " ITEM_ID DESC";
                  if (!arrFieldList.Contains("ITEM_ID"))
                    sFieldList = sFieldList + ",ITEM_ID";
                }
                sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + " ,ITEM_ID) AS ROWNUM,* FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), 0, "") + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields));
              }
              else
              {
                if (sOrderByFields.Length == 0)
                {
                  sOrderByFields = " ITEM_ID DESC";
                  if (!arrFieldList.Contains("ITEM_ID"))
                    sFieldList = sFieldList + ",ITEM_ID";
                }
                sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), iRowCount, ""), sOrderByFields));
              }

              if (bGetCount)
                sStatements.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sSQLForCount, -1, ""), "COUNT(1) TOTAL_COUNT"));
            }
            break;
          // Object type 1 builds from the WBS templates. The extras include the OAC area-level
          // columns built before the switch, and the level display text is itself a template
          // fragment passed in as a parameter.
          case 1:
            {
              DBManager.GetFieldValue<int>("CONFIG_WBS", "WBS_LEVEL_DISPLAY_STYLE", ref iWbsLevelDisplayStyle);
              sParms = new List<string>();
              sParms.Add("WD.");
              // Style 1 selects the level-description fragment. Style 0 and every other value
              // select the level-code fragment. WD. is the only parameter of either fragment
              // template.
              switch (iWbsLevelDisplayStyle)
              {
                case 0:
                  sWbsLevelQuery = CSQLManager.GetSQL(CEnumerator.Modules.WBS, (int)CEnumerator.WbsQueries.GetWbsLevelCodeDisplay, sParms);
                  break;
                case 1:
                  sWbsLevelQuery = CSQLManager.GetSQL(CEnumerator.Modules.WBS, (int)CEnumerator.WbsQueries.GetWbsLevelDescDisplay, sParms);
                  break;
                default:
                  sWbsLevelQuery = CSQLManager.GetSQL(CEnumerator.Modules.WBS, (int)CEnumerator.WbsQueries.GetWbsLevelCodeDisplay, sParms);
                  break;
              }

              sParms = new List<string>();
              sExtraCondition = "1=0";
              // Here the view mode sets a single parameter: the rule for modes 0 and 2, or 1=0 for
              // modes 1 and 3. No folder id or -1 follows it; for modes 0 and 1 a UNION ALL below
              // adds the second query instead.
              sParms.Add(sCharList + sFieldListAreaLevel);
              sParms.Add(iFolderID.ToString());
              if (sInternalQuery.Length == 0 && iCustomCriteriaId == -1)
                sInternalQuery = sExtraCondition;
              else if (sInternalQuery.Length == 0 && iCustomCriteriaId != -1)
                sInternalQuery = "1=1";

              if (iViewMode == 0 || iViewMode == 2)
                sParms.Add(sInternalQuery);
              else if (iViewMode == 1 || iViewMode == 3)
                sParms.Add(sExtraCondition);

              // For a system criterion, an empty slot and the login name follow, and the criterion
              // builder gets the wrapped filter. The filter is appended again after either branch.
              if (iCustomCriteriaId != -1)
              {
                sParms.Add("");
                sParms.Add(moBaton.msLoginName);
                if (GetCustomPersonalFolderSQL(iCustomCriteriaId, sTop, sParms, ref columnsList, sFilterCondition) == CEnumerator.ReturnCode.Success)
                {
                  if (columnsList.Count > 0)
                    sSQL = columnsList[0];

                  if (columnsList.Count > 1)
                    sSQLForCount = columnsList[1];
                }
              }
              else
              {
                // Sub type 1 adds the WBS summary condition as parameter 3; other sub types pass
                // an empty string.
                if (iSubTYpe == 1)
                  sParms.Add(CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetWbsSummaryCondition));
                else
                  sParms.Add("");
                sParms.Add(moBaton.msLoginName);
                sParms.Add(sWbsLevelQuery.Replace(@"'", "*_NCS_SINGLE_QUOTES_*"));
                // The list passed to GetWbsItems is: extras, folder id, rule, summary condition,
                // login, level fragment. It is copied before reshaping so the UNION query keeps
                // the same extras.
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetWbsItems, sParms);
                sParmsCopy = new List<string>(sParms);
                // Dropping index 0 puts the rule at index 1 for quote-marking. The count template
                // gets folder id, rule, summary condition, login and level fragment.
                sParms.RemoveAt(0);
                sParms[1] = sParms[1].Replace(@"'", "*_NCS_SINGLE_QUOTES_*");
                sSQLForCount = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetWbsItemsCount, sParms);
              }
              sSQL += sFilterCondition;
              sSQLForCount += sFilterCondition;

              // Ordinary WBS folders in view mode 0 or 1 also get a second query. The copy's rule
              // slot, index 2, is replaced by the folder-item condition keyed on WD.TASK_ID, and
              // that query is joined to the first with UNION ALL.
              if (iCustomCriteriaId == -1)
              {
                if (iViewMode == 0 || iViewMode == 1)
                {
                  sUnionParms = new List<string>();
                  sUnionParms.Add("WD.TASK_ID");
                  sFolderItemCondition = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetFolderItemCondition, sUnionParms);
                  sParmsCopy[2] = sFolderItemCondition;
                  sUnionQuery = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetWbsItems, sParmsCopy);
                  sUnionQuery += sFilterCondition;
                  // The UNION ALL text, indentation included, is glued straight onto the filtered
                  // first query. The count query is extended the same way, from the copy minus
                  // index 0.
                  sSQL = sSQL + "UNION ALL \r\n                                                    " + sUnionQuery;
                  sParmsCopy.RemoveAt(0);
                  sUnionQuery = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetWbsItemsCount, sParmsCopy);
                  sUnionQuery += sFilterCondition;
                  sSQLForCount = sSQLForCount + "UNION ALL \r\n                                                    " + sUnionQuery;
                }
              }

              // Criteria 10 and 12 skip the WBS project-security template. For all others, both
              // queries are wrapped when project security is on.
              if (iEnableProjectsecurity == 1 && iCustomCriteriaId != 10 && iCustomCriteriaId != 12)
              {
                sParms = new List<string>();
                sParms.Add(sSQL.Replace(@"'", "*_NCS_SINGLE_QUOTES_*"));
                sParms.Add(moBaton.msLoginName);
                sParms2 = new List<string>();
                sParms2.Add(sSQLForCount.Replace(@"'", "*_NCS_SINGLE_QUOTES_*"));
                sParms2.Add(moBaton.msLoginName);
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.WbsItemsWithProjectSecurity, sParms);
                sSQLForCount = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.WbsItemsWithProjectSecurity, sParms2);
              }

              if (sCountGroupFields != null && sCountGroupFields.Count > 0)
              {
                sGroupFields = string.Join(",", sCountGroupFields);
                if (sFieldList.Length > 0)
                {
                  // Criterion 12 adds OBJECT_ID AS ITEM_ID to the field list when missing, so the
                  // grouped count has an ITEM_ID to count. The change stays in sFieldList for the
                  // row statement too.
                  if (iCustomCriteriaId == 12 && !sFieldList.Contains("OBJECT_ID AS ITEM_ID"))
                    sFieldList = sFieldList + ",OBJECT_ID AS ITEM_ID";
                  sGridtotalCount = "SELECT  " + sGroupFields + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), 0, "") + ")G GROUP BY " + sGroupFields;
                }
                else
                  sGridtotalCount = "SELECT " + sGroupFields + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ")G GROUP BY " + sGroupFields;
              }

              if (sFieldList.Length == 0)
              {
                if (iPageNumber > 0)
                {
                  // Criterion 12 sorts by SEND_ON with OBJECT_ID as tie-breaker; everything else
                  // sorts by LAST_EDITED_ON with ITEM_ID, on both paged and unpaged paths.
                  if (iCustomCriteriaId != 12)
                  {
                    if (sOrderByFields.Length == 0)
                      sOrderByFields = " LAST_EDITED_ON DESC";
                    sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + " ,ITEM_ID) AS ROWNUM,* FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields));
                  }
                  else
                  {
                    if (sOrderByFields.Length == 0)
                      sOrderByFields = " SEND_ON DESC";
                    sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + " ,OBJECT_ID) AS ROWNUM,* FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields));
                  }
                }
                else if (iCustomCriteriaId != 12)
                {
                  if (sOrderByFields.Length == 0)
                    sOrderByFields = " LAST_EDITED_ON DESC";
                  sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQL, iRowCount, ""), sOrderByFields));
                }
                else
                {
                  if (sOrderByFields.Length == 0)
                    sOrderByFields = " SEND_ON DESC";
                  sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQL, iRowCount, ""), sOrderByFields));
                }
              }
              else
              {
                // As for documents, GetTaskDelayFields rewrites the field list, and a paged
                // request goes through the per-user temp table.
                sFieldList = wbs.GetTaskDelayFields(sFieldList);
                if (iPageNumber > 0)
                {
                  if (iCustomCriteriaId != 12)
                  {
                    if (sOrderByFields.Length == 0)
                    {
                      sOrderByFields = " LAST_EDITED_ON DESC";
                      if (!arrFieldList.Contains("LAST_EDITED_ON"))
                        sFieldList = sFieldList + ",LAST_EDITED_ON";
                    }
                    // Drop, SELECT DISTINCT INTO the temp table, then number and page from it in
                    // one statement string, so the count below is taken from the filled table.
                    sStatements.Add(sTempIdocQuery + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), 0, " INTO " + sTempIdoc) + ";" + CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + " ,ITEM_ID) AS ROWNUM,* FROM (" + "SELECT * FROM " + sTempIdoc + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields));
                    bExecTempDB = true;
                  }
                  else
                  {
                    if (sOrderByFields.Length == 0)
                    {
                      sOrderByFields = "SEND_ON DESC";
                      if (!arrFieldList.Contains("SEND_ON"))
                        sFieldList = sFieldList + ",SEND_ON";
                    }
                    sStatements.Add(sTempIdocQuery + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), 0, " INTO " + sTempIdoc) + ";" + CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + " ,OBJECT_ID) AS ROWNUM,* FROM (" + "SELECT * FROM " + sTempIdoc + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields));
                    bExecTempDB = true;
                  }
                }
                else if (iCustomCriteriaId != 12)
                {
                  if (sOrderByFields.Length == 0)
                  {
                    sOrderByFields = " LAST_EDITED_ON DESC";
                    if (!arrFieldList.Contains("LAST_EDITED_ON"))
                      sFieldList = sFieldList + ",LAST_EDITED_ON";
                  }
                  sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), iRowCount, ""), sOrderByFields));
                }
                else
                {
                  if (sOrderByFields.Length == 0)
                  {
                    sOrderByFields = " SEND_ON DESC";
                    if (!arrFieldList.Contains("SEND_ON"))
                      sFieldList = sFieldList + ",SEND_ON";
                  }
                  sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), iRowCount, ""), sOrderByFields));
                }
              }

              // The temp-table path counts and drops the table; otherwise the count query is made
              // distinct and reduced to COUNT(1) TOTAL_COUNT.
              if (bGetCount)
              {
                if (bExecTempDB)
                  sStatements.Add(sTempIdocCountQuery);
                else
                  sStatements.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sSQLForCount, -1, ""), "COUNT(1) TOTAL_COUNT"));
              }
            }
            break;
          // Object type 13 uses the GetTransmittals templates, with the same rule, UNION ALL and
          // count structure as WBS, but keyed on TM.TRANS_ID.
          case 13:
            {
              sParms = new List<string>();
              sExtraCondition = "1=0";
              sParms.Add(sCharList);
              sParms.Add(iFolderID.ToString());
              // The rule is wrapped in parentheses a second time here, so a stored rule R reaches
              // the template as ((R)). Only then is an empty rule replaced by 1=0, or by 1=1 when
              // a system criterion is set.
              if (sInternalQuery.Length > 0)
                sInternalQuery = "(" + sInternalQuery + ")";
              if (sInternalQuery.Length == 0 && iCustomCriteriaId == -1)
                sInternalQuery = sExtraCondition;
              else if (sInternalQuery.Length == 0 && iCustomCriteriaId != -1)
                sInternalQuery = "1=1";

              if (iViewMode == 0 || iViewMode == 2)
                sParms.Add(sInternalQuery);
              else if (iViewMode == 1 || iViewMode == 3)
                sParms.Add(sExtraCondition);

              if (iCustomCriteriaId != -1)
              {
                // For a criterion the area-level columns are appended to the extras. Since
                // parameter 0 is sCharList itself, the Replace turns ,CHAR_1 into ,CHAR_1 followed
                // by the area-level pairs; with no chars, the area levels alone are used. Two
                // empty slots follow.
                if (!string.IsNullOrEmpty(sCharList))
                  sParms[0] = sParms[0].Replace(sCharList, sCharList + sFieldListAreaLevel);
                else
                  sParms[0] = sFieldListAreaLevel;
                sParms.Add("");
                sParms.Add("");
                if (GetCustomPersonalFolderSQL(iCustomCriteriaId, sTop, sParms, ref columnsList, "") == CEnumerator.ReturnCode.Success)
                {
                  if (columnsList.Count > 0)
                    sSQL = columnsList[0];

                  if (columnsList.Count > 1)
                    sSQLForCount = columnsList[1];
                }
              }
              else
              {
                // Without a criterion, the transmittal access fragment for 27 is required. If it
                // cannot be built, the call returns Failed with no message added here.
                if (utility.GetTransmittalAccessQuery(27, ref sTransmittalAccessQuery) == CEnumerator.ReturnCode.Failed)
                  return iRetVal;
                // The access fragment is parameter 3, and the copy for the UNION query is taken
                // before the row query is built.
                sParms.Add(sTransmittalAccessQuery);
                sParmsCopy = new List<string>(sParms);
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetTransmittals, sParms);
                // The row count of CUSTOM_CHAR_MSTR is read once and used for both queries: under
                // 300 rows, the WITH (FORCESCAN) hint is stripped from each.
                int iCustomCharCount = DBManager.GetRowCount("CUSTOM_CHAR_MSTR", "CHAR_ID");
                if (iCustomCharCount < 300)
                  sSQL = sSQL.Replace("WITH (FORCESCAN)", "");
                sParms.RemoveAt(0);
                sParms[1] = sParms[1].Replace(@"'", "*_NCS_SINGLE_QUOTES_*");
                sSQLForCount = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetTransmittalsCount, sParms);
                if (iCustomCharCount < 300)
                  sSQLForCount = sSQLForCount.Replace("WITH (FORCESCAN)", "");
              }
              sSQL += sFilterCondition;
              sSQLForCount += sFilterCondition;

              // Transmittal folders without a criterion, in view mode 0 or 1, add a second query
              // through UNION ALL, with the folder-item condition keyed on TM.TRANS_ID in the
              // copy's rule slot.
              if (iCustomCriteriaId == -1)
              {
                if (iViewMode == 0 || iViewMode == 1)
                {
                  sUnionParms = new List<string>();
                  sUnionParms.Add("TM.TRANS_ID");
                  sFolderItemCondition = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetFolderItemCondition, sUnionParms);
                  sParmsCopy[2] = sFolderItemCondition;
                  sUnionQuery = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetTransmittals, sParmsCopy);
                  sUnionQuery += sFilterCondition;
                  sSQL = sSQL + "UNION ALL \r\n                                                    " + sUnionQuery;
                  sParmsCopy.RemoveAt(0);
                  sUnionQuery = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetTransmittalsCount, sParmsCopy);
                  sUnionQuery += sFilterCondition;
                  sSQLForCount = sSQLForCount + "UNION ALL \r\n                                                    " + sUnionQuery;
                }
              }

              // The transmittal-specific security templates wrap both queries, chosen by the show
              // flag.
              if (iEnableProjectsecurity == 1)
              {
                sParms = new List<string>();
                sParms.Add(sSQL.Replace(@"'", "*_NCS_SINGLE_QUOTES_*"));
                sParms.Add(moBaton.msLoginName);
                sParms2 = new List<string>();
                sParms2.Add(sSQLForCount.Replace(@"'", "*_NCS_SINGLE_QUOTES_*"));
                sParms2.Add(moBaton.msLoginName);
                if (iShowProjectDependentDocs == 1)
                {
                  sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.TransmittalsWithIndependentDocuments, sParms);
                  sSQLForCount = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.TransmittalsWithIndependentDocuments, sParms2);
                }
                else if (iShowProjectDependentDocs == 0)
                {
                  sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.TransmittalsWithProjectSecurity, sParms);
                  sSQLForCount = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.TransmittalsWithProjectSecurity, sParms2);
                }
              }

              if (sCountGroupFields != null && sCountGroupFields.Count > 0)
              {
                sGroupFields = string.Join(",", sCountGroupFields);
                if (sFieldList.Length > 0)
                  sGridtotalCount = "SELECT  " + sGroupFields + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), 0, "") + ")G GROUP BY " + sGroupFields;
                else
                  sGridtotalCount = "SELECT " + sGroupFields + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ")G GROUP BY " + sGroupFields;
              }

              // Paged requests default to LAST_EDITED_ON DESC and unpaged ones to ITEM_ID DESC;
              // neither path here uses the temp table.
              if (sFieldList.Length == 0)
              {
                if (iPageNumber > 0)
                {
                  if (sOrderByFields.Length == 0)
                    sOrderByFields = " LAST_EDITED_ON DESC";
                  sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + ",ITEM_ID) AS ROWNUM,* FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields));
                }
                else
                {
                  if (sOrderByFields.Length == 0)
                    sOrderByFields = " ITEM_ID DESC";
                  sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQL, iRowCount, ""), sOrderByFields));
                }
              }
              else if (iPageNumber > 0)
              {
                if (sOrderByFields.Length == 0)
                {
                  sOrderByFields = " LAST_EDITED_ON DESC";
                  if (!arrFieldList.Contains("LAST_EDITED_ON"))
                    sFieldList = sFieldList + ",LAST_EDITED_ON";
                }
                sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + ",ITEM_ID) AS ROWNUM,* FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), 0, "") + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields));
              }
              else
              {
                if (sOrderByFields.Length == 0)
                {
                  sOrderByFields = " ITEM_ID DESC";
                  if (!arrFieldList.Contains("ITEM_ID"))
                    sFieldList = sFieldList + ",ITEM_ID";
                }
                sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), iRowCount, ""), sOrderByFields));
              }

              if (bGetCount)
                sStatements.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sSQLForCount, -1, ""), "COUNT(1) TOTAL_COUNT"));
            }
            break;
          // Object type 16 passes no char list: parameter 0 is the folder id, followed by the
          // view-mode pair.
          case 16:
            {
              sParms = new List<string>();
              sExtraCondition = "1=0";
              sParms.Add(iFolderID.ToString());
              if (sInternalQuery.Length == 0)
                sInternalQuery = sExtraCondition;
              if (iViewMode == 0)
              {
                sParms.Add(sInternalQuery);
                sParms.Add(iFolderID.ToString());
              }
              else if (iViewMode == 2)
              {
                sParms.Add(sInternalQuery);
                sParms.Add("-1");
              }
              else if (iViewMode == 1)
              {
                sParms.Add(sExtraCondition);
                sParms.Add(iFolderID.ToString());
              }
              else if (iViewMode == 3)
              {
                sParms.Add(sExtraCondition);
                sParms.Add("-1");
              }

              if (iCustomCriteriaId != -1)
              {
                if (GetCustomPersonalFolderSQL(iCustomCriteriaId, sTop, sParms, ref columnsList, "") == CEnumerator.ReturnCode.Success)
                {
                  if (columnsList.Count > 0)
                    sSQL = columnsList[0];

                  if (columnsList.Count > 1)
                    sSQLForCount = columnsList[1];
                }
              }
              else
              {
                // The user id is appended for GetPersonalItems. With no extras entry the rule
                // already sits at index 1, so it is quote-marked without a RemoveAt, and the same
                // list, user id included, goes to the count template.
                sParms.Add(moBaton.iUserId.ToString());
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetPersonalItems, sParms);
                sParms[1] = sParms[1].Replace(@"'", "*_NCS_SINGLE_QUOTES_*");
                sSQLForCount = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetPersonalItemsCount, sParms);
                sSQL += sFilterCondition;
                sSQLForCount += sFilterCondition;
              }

              // Personal items get no project-security step.
              if (sCountGroupFields != null && sCountGroupFields.Count > 0)
              {
                sGroupFields = string.Join(",", sCountGroupFields);
                if (sFieldList.Length > 0)
                  sGridtotalCount = "SELECT  " + sGroupFields + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), 0, "") + ")G GROUP BY " + sGroupFields;
                else
                  sGridtotalCount = "SELECT " + sGroupFields + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ")G GROUP BY " + sGroupFields;
              }

              // ITEM_ID DESC is the default on every path.
              if (sFieldList.Length == 0)
              {
                if (iPageNumber > 0)
                {
                  if (sOrderByFields.Length == 0)
                    sOrderByFields = " ITEM_ID DESC";
                  sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + " ,ITEM_ID) AS ROWNUM,* FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields));
                }
                else
                {
                  if (sOrderByFields.Length == 0)
                    sOrderByFields = " ITEM_ID DESC";
                  sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQL, iRowCount, ""), sOrderByFields));
                }
              }
              else if (iPageNumber > 0)
              {
                if (sOrderByFields.Length == 0)
                {
                  sOrderByFields = " ITEM_ID DESC";
                  if (!arrFieldList.Contains("ITEM_ID"))
                    sFieldList = sFieldList + ",ITEM_ID";
                }
                sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + " ,ITEM_ID) AS ROWNUM,* FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), 0, "") + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields));
              }
              else
              {
                if (sOrderByFields.Length == 0)
                {
                  sOrderByFields = " ITEM_ID DESC";
                  if (!arrFieldList.Contains("ITEM_ID"))
                    sFieldList = sFieldList + ",ITEM_ID";
                }
                sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), iRowCount, ""), sOrderByFields));
              }

              if (bGetCount)
                sStatements.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sSQLForCount, -1, ""), "COUNT(1) TOTAL_COUNT"));
            }
            break;
          // Object type 8 uses the GetDocumentsForNonCompClause templates, with the char list,
          // folder id and view-mode pair, and no project-security step.
          case 8:
            {
              sParms = new List<string>();
              sExtraCondition = "1=0";
              sParms.Add(sCharList);
              sParms.Add(iFolderID.ToString());
              if (sInternalQuery.Length == 0)
                sInternalQuery = sExtraCondition;
              if (iViewMode == 0)
              {
                sParms.Add(sInternalQuery);
                sParms.Add(iFolderID.ToString());
              }
              else if (iViewMode == 2)
              {
                sParms.Add(sInternalQuery);
                sParms.Add("-1");
              }
              else if (iViewMode == 1)
              {
                sParms.Add(sExtraCondition);
                sParms.Add(iFolderID.ToString());
              }
              else if (iViewMode == 3)
              {
                sParms.Add(sExtraCondition);
                sParms.Add("-1");
              }

              if (iCustomCriteriaId != -1)
              {
                if (GetCustomPersonalFolderSQL(iCustomCriteriaId, sTop, sParms, ref columnsList, "") == CEnumerator.ReturnCode.Success)
                {
                  if (columnsList.Count > 0)
                    sSQL = columnsList[0];

                  if (columnsList.Count > 1)
                    sSQLForCount = columnsList[1];
                }
              }
              else
              {
                // The list minus index 0, with the rule re-marked, feeds the count template; the
                // filter is appended to both queries.
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetDocumentsForNonCompClause, sParms);

                sParms.RemoveAt(0);
                sParms[1] = sParms[1].Replace(@"'", "*_NCS_SINGLE_QUOTES_*");

                sSQLForCount = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetDocumentsForNonCompClauseForCount, sParms);

                sSQL += sFilterCondition;
                sSQLForCount += sFilterCondition;
              }

              if (sCountGroupFields != null && sCountGroupFields.Count > 0)
              {
                sGroupFields = string.Join(",", sCountGroupFields);
                if (sFieldList.Length > 0)
                  sGridtotalCount = "SELECT  " + sGroupFields + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), 0, "") + ")G GROUP BY " + sGroupFields;
                else
                  sGridtotalCount = "SELECT " + sGroupFields + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ")G GROUP BY " + sGroupFields;
              }

              // ITEM_ID DESC is the default on every path.
              if (sFieldList.Length == 0)
              {
                if (iPageNumber > 0)
                {
                  if (sOrderByFields.Length == 0)
                    sOrderByFields = " ITEM_ID DESC";
                  sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + " ,ITEM_ID) AS ROWNUM,* FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields));
                }
                else
                {
                  if (sOrderByFields.Length == 0)
                    sOrderByFields = " ITEM_ID DESC";
                  sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQL, iRowCount, ""), sOrderByFields));
                }
              }
              else if (iPageNumber > 0)
              {
                if (sOrderByFields.Length == 0)
                {
                  sOrderByFields = " ITEM_ID DESC";
                  if (!arrFieldList.Contains("ITEM_ID"))
                    sFieldList = sFieldList + ",ITEM_ID";
                }
                sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + " ,ITEM_ID) AS ROWNUM,* FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), 0, "") + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields));
              }
              else
              {
                if (sOrderByFields.Length == 0)
                {
                  sOrderByFields = " ITEM_ID DESC";
                  if (!arrFieldList.Contains("ITEM_ID"))
                    sFieldList = sFieldList + ",ITEM_ID";
                }
                sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), iRowCount, ""), sOrderByFields));
              }

              if (bGetCount)
                sStatements.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sSQLForCount, -1, ""), "COUNT(1) TOTAL_COUNT"));
            }
            break;
          // Object type 39 builds from the lookup templates. An empty rule becomes 1=0, or 1=1
          // when a system criterion is set.
          case 39:
            {
              sParms = new List<string>();
              sExtraCondition = "1=0";
              sParms.Add(sCharList);
              sParms.Add(iFolderID.ToString());
              if (sInternalQuery.Length == 0 && iCustomCriteriaId == -1)
                sInternalQuery = sExtraCondition;
              else if (sInternalQuery.Length == 0 && iCustomCriteriaId != -1)
                sInternalQuery = "1=1";

              // Here the second value of each view-mode pair is the login name rather than the
              // folder id for modes 0, 1 and 2, while mode 3 passes -1.
              if (iViewMode == 0)
              {
                sParms.Add(sInternalQuery);
                sParms.Add(moBaton.msLoginName);
              }
              else if (iViewMode == 2)
              {
                sParms.Add(sInternalQuery);
                sParms.Add(moBaton.msLoginName);
              }
              else if (iViewMode == 1)
              {
                sParms.Add(sExtraCondition);
                sParms.Add(moBaton.msLoginName);
              }
              else if (iViewMode == 3)
              {
                sParms.Add(sExtraCondition);
                sParms.Add("-1");
              }

              if (iCustomCriteriaId != -1)
              {
                if (GetCustomPersonalFolderSQL(iCustomCriteriaId, sTop, sParms, ref columnsList, "") == CEnumerator.ReturnCode.Success)
                {
                  if (columnsList.Count > 0)
                    sSQL = columnsList[0];

                  if (columnsList.Count > 1)
                    sSQLForCount = columnsList[1];
                }
              }
              else
              {
                // The language-specific DESCRIPTION column name is the last template parameter. It
                // stays in the list for the count template after index 0 is dropped.
                sParms.Add(tools.GetLanguageSpecificField("DESCRIPTION"));
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetLookupItems, sParms);
                sParms.RemoveAt(0);
                sParms[1] = sParms[1].Replace(@"'", "*_NCS_SINGLE_QUOTES_*");
                sSQLForCount = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetLookupItemsCount, sParms);
              }
              sSQL += sFilterCondition;
              sSQLForCount += sFilterCondition;

              // Lookup-specific security templates wrap both queries, chosen by the show flag.
              if (iEnableProjectsecurity == 1)
              {
                sParms = new List<string>();
                sParms.Add(sSQL.Replace(@"'", "*_NCS_SINGLE_QUOTES_*"));
                sParms.Add(moBaton.msLoginName);
                sParms2 = new List<string>();
                sParms2.Add(sSQLForCount.Replace(@"'", "*_NCS_SINGLE_QUOTES_*"));
                sParms2.Add(moBaton.msLoginName);
                if (iShowProjectDependentDocs == 1)
                {
                  sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.LookupItemsWithIndependentDocuments, sParms);
                  sSQLForCount = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.LookupItemsWithIndependentDocuments, sParms2);
                }
                else if (iShowProjectDependentDocs == 0)
                {
                  sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.LookupItemsWithProjectSecurity, sParms);
                  sSQLForCount = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.LookupItemsWithProjectSecurity, sParms2);
                }
              }

              if (sCountGroupFields != null && sCountGroupFields.Count > 0)
              {
                sGroupFields = string.Join(",", sCountGroupFields);
                if (sFieldList.Length > 0)
                  sGridtotalCount = "SELECT  " + sGroupFields + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), 0, "") + ")G GROUP BY " + sGroupFields;
                else
                  sGridtotalCount = "SELECT " + sGroupFields + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ")G GROUP BY " + sGroupFields;
              }

              // Paged requests default to CREATED_ON DESC and unpaged ones to ITEM_ID DESC, each
              // appended to a field list that lacks it.
              if (sFieldList.Length == 0)
              {
                if (iPageNumber > 0)
                {
                  if (sOrderByFields.Length == 0)
                    sOrderByFields = " CREATED_ON DESC";
                  sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + ",ITEM_ID) AS ROWNUM,* FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields));
                }
                else
                {
                  if (sOrderByFields.Length == 0)
                    sOrderByFields = " ITEM_ID DESC";
                  sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQL, iRowCount, ""), sOrderByFields));
                }
              }
              else if (iPageNumber > 0)
              {
                if (sOrderByFields.Length == 0)
                {
                  sOrderByFields = " CREATED_ON DESC";
                  if (!arrFieldList.Contains("CREATED_ON"))
                    sFieldList = sFieldList + ",CREATED_ON";
                }
                sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + ",ITEM_ID) AS ROWNUM,* FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), 0, "") + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields));
              }
              else
              {
                if (sOrderByFields.Length == 0)
                {
                  sOrderByFields = " ITEM_ID DESC";
                  if (!arrFieldList.Contains("ITEM_ID"))
                    sFieldList = sFieldList + ",ITEM_ID";
                }
                sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), iRowCount, ""), sOrderByFields));
              }

              if (bGetCount)
                sStatements.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sSQLForCount, -1, ""), "COUNT(1) TOTAL_COUNT"));
            }
            break;
          // Object type 24 builds from the sent-mail templates. It is the only arm whose row
          // statement always goes through the temp table, paged or not, with or without a field
          // list.
          case 24:
            {
              sParms = new List<string>();
              sParms.Add(sCharList + sFieldListAreaLevel);
              // The fallback condition is 1=1 for a positive system criterion and 1=0 otherwise.
              // It fills an empty rule and stands in for the rule in view modes 1 and 3.
              if (iCustomCriteriaId > 0)
                sExtraCondition = "1=1";
              else
                sExtraCondition = "1=0";
              if (sInternalQuery.Length == 0)
                sInternalQuery = sExtraCondition;
              if (iViewMode == 0)
              {
                sParms.Add(sInternalQuery);
                sParms.Add(iFolderID.ToString());
              }
              else if (iViewMode == 2)
              {
                sParms.Add(sInternalQuery);
                sParms.Add("-1");
              }
              else if (iViewMode == 1)
              {
                sParms.Add(sExtraCondition);
                sParms.Add(iFolderID.ToString());
              }
              else if (iViewMode == 3)
              {
                sParms.Add(sExtraCondition);
                sParms.Add("-1");
              }

              if (iCustomCriteriaId != -1)
              {
                sParms.Add(moBaton.msLoginName);
                if (GetCustomPersonalFolderSQL(iCustomCriteriaId, sTop, sParms, ref columnsList, "") == CEnumerator.ReturnCode.Success)
                {
                  if (columnsList.Count > 0)
                    sSQL = columnsList[0];

                  if (columnsList.Count > 1)
                    sSQLForCount = columnsList[1];
                }
              }
              else
              {
                // The login name is appended in both branches. Here the rule comes directly after
                // the extras, so once index 0 is dropped the count list reads rule, folder id or
                // -1, login.
                sParms.Add(moBaton.msLoginName);
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetSentMails, sParms);
                sParms.RemoveAt(0);
                sParms[1] = sParms[1].Replace(@"'", "*_NCS_SINGLE_QUOTES_*");
                sSQLForCount = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetSentMailsCount, sParms);
              }
              sSQL += sFilterCondition;
              sSQLForCount += sFilterCondition;

              if (sCountGroupFields != null && sCountGroupFields.Count > 0)
              {
                sGroupFields = string.Join(",", sCountGroupFields);
                if (sFieldList.Length > 0)
                  sGridtotalCount = "SELECT  " + sGroupFields + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), 0, "") + ")G GROUP BY " + sGroupFields;
                else
                  sGridtotalCount = "SELECT " + sGroupFields + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ")G GROUP BY " + sGroupFields;
              }

              // Without a field list, the default sort is DATE_SENT DESC for paged requests and
              // ITEM_ID DESC for unpaged ones, and the whole distinct query is copied into the
              // temp table before paging.
              if (sFieldList.Length == 0)
              {
                if (iPageNumber > 0)
                {
                  if (sOrderByFields.Length == 0)
                    sOrderByFields = " DATE_SENT DESC";
                }
                else
                {
                  if (sOrderByFields.Length == 0)
                    sOrderByFields = " ITEM_ID DESC";
                }
                // Even an unpaged request goes through MakePageWise here, receiving iPageNumber as
                // given.
                sStatements.Add(sTempIdocQuery + CSQLManager.MakeDistinct(sSQL, 0, " INTO " + sTempIdoc) + ";" + CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + " ,ITEM_ID) AS ROWNUM,* FROM (" + "SELECT * FROM " + sTempIdoc + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields));
                bExecTempDB = true;
              }
              else if (iPageNumber > 0)
              {
                if (sOrderByFields.Length == 0)
                {
                  sOrderByFields = " DATE_SENT DESC";
                  // A default sort appends both DATE_SENT and ITEM_ID when the caller's list lacks
                  // them, because the numbering sorts by DATE_SENT and breaks ties on ITEM_ID.
                  if (!arrFieldList.Contains("DATE_SENT"))
                    sFieldList = sFieldList + ",DATE_SENT";
                  if (!arrFieldList.Contains("ITEM_ID"))
                    sFieldList = sFieldList + ",ITEM_ID";
                }
                sStatements.Add(sTempIdocQuery + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), 0, " INTO " + sTempIdoc) + ";" + CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + " ,ITEM_ID) AS ROWNUM,* FROM (" + "SELECT * FROM " + sTempIdoc + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields));
                bExecTempDB = true;
              }
              else
              {
                if (sOrderByFields.Length == 0)
                {
                  sOrderByFields = " ITEM_ID DESC";
                  // The unpaged default sorts by ITEM_ID and still appends DATE_SENT, so the temp
                  // table has the same columns as on the paged path.
                  if (!arrFieldList.Contains("ITEM_ID"))
                    sFieldList = sFieldList + ",ITEM_ID";
                  if (!arrFieldList.Contains("DATE_SENT"))
                    sFieldList = sFieldList + ",DATE_SENT";
                }
                sStatements.Add(sTempIdocQuery + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), 0, " INTO " + sTempIdoc) + ";" + CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + " ,ITEM_ID) AS ROWNUM,* FROM (" + "SELECT * FROM " + sTempIdoc + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields));
                bExecTempDB = true;
              }

              // Because bExecTempDB is always set in this arm, the temp-table count is appended
              // whether or not bGetCount was asked for, and it drops the table at the end of the
              // batch.
              if (bExecTempDB)
                sStatements.Add(sTempIdocCountQuery);
              else
                sStatements.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sSQLForCount, -1, ""), "COUNT(1) TOTAL_COUNT"));
            }
            break;
          // Object type 21 uses the meeting templates, with a single rule parameter as in WBS and
          // a UNION ALL keyed on MH.MEETING_ID.
          case 21:
            {
              sParms = new List<string>();
              sExtraCondition = "1=0";
              sParms.Add(sCharList + sFieldListAreaLevel);
              sParms.Add(iFolderID.ToString());
              if (sInternalQuery.Length == 0)
                sInternalQuery = sExtraCondition;

              if (iViewMode == 0 || iViewMode == 2)
                sParms.Add(sInternalQuery);
              else if (iViewMode == 1 || iViewMode == 3)
                sParms.Add(sExtraCondition);

              if (iCustomCriteriaId != -1)
              {
                // For a criterion, two empty slots and the login name follow, and the criterion
                // builder gets the wrapped filter.
                sParms.Add("");
                sParms.Add("");
                sParms.Add(moBaton.msLoginName);
                if (GetCustomPersonalFolderSQL(iCustomCriteriaId, sTop, sParms, ref columnsList, sFilterCondition) == CEnumerator.ReturnCode.Success)
                {
                  if (columnsList.Count > 0)
                    sSQL = columnsList[0];

                  if (columnsList.Count > 1)
                    sSQLForCount = columnsList[1];
                }
              }
              else
              {
                sParms.Add(moBaton.msLoginName);
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetMeetings, sParms);
                // The copy for the UNION query is taken after the login is added and before
                // reshaping.
                sParmsCopy = new List<string>(sParms);
                sParms.RemoveAt(0);
                sParms[1] = sParms[1].Replace(@"'", "*_NCS_SINGLE_QUOTES_*");
                sSQLForCount = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetMeetingsCount, sParms);
              }
              sSQL += sFilterCondition;
              sSQLForCount += sFilterCondition;

              // The null check on the copy matters because only the non-criterion branch above
              // creates it.
              if (iCustomCriteriaId == -1 && sParmsCopy != null && sParmsCopy.Count > 0)
              {
                if (iViewMode == 0 || iViewMode == 1)
                {
                  sUnionParms = new List<string>();
                  sUnionParms.Add("MH.MEETING_ID");
                  sFolderItemCondition = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetFolderItemCondition, sUnionParms);
                  sParmsCopy[2] = sFolderItemCondition;
                  sUnionQuery = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetMeetings, sParmsCopy);
                  sUnionQuery += sFilterCondition;
                  sSQL = sSQL + "UNION ALL \r\n                                                    " + sUnionQuery;
                  sParmsCopy.RemoveAt(0);
                  sUnionQuery = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetMeetingsCount, sParmsCopy);
                  sUnionQuery += sFilterCondition;
                  sSQLForCount = sSQLForCount + "UNION ALL \r\n                                                    " + sUnionQuery;
                }
              }

              if (sCountGroupFields != null && sCountGroupFields.Count > 0)
              {
                sGroupFields = string.Join(",", sCountGroupFields);
                if (sFieldList.Length > 0)
                  sGridtotalCount = "SELECT  " + sGroupFields + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), 0, "") + ")G GROUP BY " + sGroupFields;
                else
                  sGridtotalCount = "SELECT " + sGroupFields + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ")G GROUP BY " + sGroupFields;
              }

              if (sFieldList.Length == 0)
              {
                if (iPageNumber > 0)
                {
                  if (sOrderByFields.Length == 0)
                    sOrderByFields = " CREATED_ON DESC";
                  sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + ",ITEM_ID) AS ROWNUM,* FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields));
                }
                else
                {
                  if (sOrderByFields.Length == 0)
                    sOrderByFields = " ITEM_ID DESC";
                  sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQL, iRowCount, ""), sOrderByFields));
                }
              }
              else if (iPageNumber > 0)
              {
                if (sOrderByFields.Length == 0)
                {
                  sOrderByFields = " CREATED_ON DESC";
                  if (!arrFieldList.Contains("CREATED_ON"))
                    sFieldList = sFieldList + ",CREATED_ON";
                }
                // A paged request with a field list copies the filtered distinct rows into the
                // temp table, then numbers and pages them, so the count below comes from that
                // table.
                sStatements.Add(sTempIdocQuery + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), 0, " INTO " + sTempIdoc) + ";" + CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + " ,ITEM_ID) AS ROWNUM,* FROM (" + "SELECT * FROM " + sTempIdoc + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields));
                bExecTempDB = true;
              }
              else
              {
                if (sOrderByFields.Length == 0)
                {
                  sOrderByFields = " ITEM_ID DESC";
                  if (!arrFieldList.Contains("ITEM_ID"))
                    sFieldList = sFieldList + ",ITEM_ID";
                }
                sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), iRowCount, ""), sOrderByFields));
              }

              if (bGetCount)
              {
                if (bExecTempDB)
                  sStatements.Add(sTempIdocCountQuery);
                else
                  sStatements.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sSQLForCount, -1, ""), "COUNT(1) TOTAL_COUNT"));
              }
            }
            break;
          // Object type 73 uses the risk-action templates and follows the meeting arm step for
          // step, with one empty slot before the login in the criterion branch and
          // RA.RISK_ACTION_ID as the UNION key.
          case 73:
            {
              sParms = new List<string>();
              sExtraCondition = "1=0";
              sParms.Add(sCharList + sFieldListAreaLevel);
              sParms.Add(iFolderID.ToString());
              if (sInternalQuery.Length == 0)
                sInternalQuery = sExtraCondition;

              if (iViewMode == 0 || iViewMode == 2)
                sParms.Add(sInternalQuery);
              else if (iViewMode == 1 || iViewMode == 3)
                sParms.Add(sExtraCondition);

              if (iCustomCriteriaId != -1)
              {
                sParms.Add("");
                sParms.Add(moBaton.msLoginName);
                if (GetCustomPersonalFolderSQL(iCustomCriteriaId, sTop, sParms, ref columnsList, sFilterCondition) == CEnumerator.ReturnCode.Success)
                {
                  if (columnsList.Count > 0)
                    sSQL = columnsList[0];

                  if (columnsList.Count > 1)
                    sSQLForCount = columnsList[1];
                }
              }
              else
              {
                // Without a criterion the list ends after the rule, with no login parameter; the
                // copy is taken before reshaping.
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetRiskActions, sParms);
                sParmsCopy = new List<string>(sParms);
                sParms.RemoveAt(0);
                sParms[1] = sParms[1].Replace(@"'", "*_NCS_SINGLE_QUOTES_*");
                sSQLForCount = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetRiskActionsCount, sParms);
              }
              sSQL += sFilterCondition;
              sSQLForCount += sFilterCondition;

              if (iCustomCriteriaId == -1 && sParmsCopy != null && sParmsCopy.Count > 0)
              {
                if (iViewMode == 0 || iViewMode == 1)
                {
                  sUnionParms = new List<string>();
                  // Same UNION ALL step as the meeting arm: the folder-item condition replaces the
                  // rule slot at index 2 of the copy.
                  sUnionParms.Add("RA.RISK_ACTION_ID");
                  sFolderItemCondition = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetFolderItemCondition, sUnionParms);
                  sParmsCopy[2] = sFolderItemCondition;
                  sUnionQuery = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetRiskActions, sParmsCopy);
                  sUnionQuery += sFilterCondition;
                  sSQL = sSQL + "UNION ALL \r\n                                                    " + sUnionQuery;
                  sParmsCopy.RemoveAt(0);
                  sUnionQuery = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetRiskActionsCount, sParmsCopy);
                  sUnionQuery += sFilterCondition;
                  sSQLForCount = sSQLForCount + "UNION ALL \r\n                                                    " + sUnionQuery;
                }
              }

              if (sCountGroupFields != null && sCountGroupFields.Count > 0)
              {
                sGroupFields = string.Join(",", sCountGroupFields);
                if (sFieldList.Length > 0)
                  sGridtotalCount = "SELECT  " + sGroupFields + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), 0, "") + ")G GROUP BY " + sGroupFields;
                else
                  sGridtotalCount = "SELECT " + sGroupFields + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ")G GROUP BY " + sGroupFields;
              }

              if (sFieldList.Length == 0)
              {
                if (iPageNumber > 0)
                {
                  if (sOrderByFields.Length == 0)
                    sOrderByFields = " CREATED_ON DESC";
                  sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + ",ITEM_ID) AS ROWNUM,* FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields));
                }
                else
                {
                  if (sOrderByFields.Length == 0)
                    sOrderByFields = " ITEM_ID DESC";
                  sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQL, iRowCount, ""), sOrderByFields));
                }
              }
              else if (iPageNumber > 0)
              {
                if (sOrderByFields.Length == 0)
                {
                  sOrderByFields = " CREATED_ON DESC";
                  if (!arrFieldList.Contains("CREATED_ON"))
                    sFieldList = sFieldList + ",CREATED_ON";
                }
                // Temp-table path for paged requests with a field list; bExecTempDB then switches
                // the count to the temp-table count.
                sStatements.Add(sTempIdocQuery + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), 0, " INTO " + sTempIdoc) + ";" + CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + " ,ITEM_ID) AS ROWNUM,* FROM (" + "SELECT * FROM " + sTempIdoc + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields));
                bExecTempDB = true;
              }
              else
              {
                if (sOrderByFields.Length == 0)
                {
                  sOrderByFields = " ITEM_ID DESC";
                  if (!arrFieldList.Contains("ITEM_ID"))
                    sFieldList = sFieldList + ",ITEM_ID";
                }
                sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), iRowCount, ""), sOrderByFields));
              }

              if (bGetCount)
              {
                if (bExecTempDB)
                  sStatements.Add(sTempIdocCountQuery);
                else
                  sStatements.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sSQLForCount, -1, ""), "COUNT(1) TOTAL_COUNT"));
              }
            }
            break;
          // Object type 19 uses the GetIdocs templates. Its char list was fetched as type 0 in the
          // setup batch, and the document project-security templates wrap the result.
          case 19:
            {
              sParms = new List<string>();
              sExtraCondition = "1=0";
              sParms.Add(sCharList + sFieldListAreaLevel);
              sParms.Add(iFolderID.ToString());
              if (sInternalQuery.Length == 0 && iCustomCriteriaId == -1)
                sInternalQuery = sExtraCondition;
              else if (sInternalQuery.Length == 0 && iCustomCriteriaId != -1)
                sInternalQuery = "1=1";

              if (iViewMode == 0 || iViewMode == 2)
                sParms.Add(sInternalQuery);
              else if (iViewMode == 1 || iViewMode == 3)
                sParms.Add(sExtraCondition);

              if (iCustomCriteriaId != -1)
              {
                sParms.Add("");
                sParms.Add(moBaton.msLoginName);
                if (GetCustomPersonalFolderSQL(iCustomCriteriaId, sTop, sParms, ref columnsList, sFilterCondition) == CEnumerator.ReturnCode.Success)
                {
                  if (columnsList.Count > 0)
                    sSQL = columnsList[0];

                  if (columnsList.Count > 1)
                    sSQLForCount = columnsList[1];
                }
              }
              else
              {
                // The vendor origin from GetUserOrigin is the last parameter, left empty when
                // iOrigin is 3.
                if (iOrigin == 3)
                  sParms.Add(@"");
                else
                  sParms.Add(sVendorOrigin);
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetIdocs, sParms);
                sParmsCopy = new List<string>(sParms);
                sParms.RemoveAt(0);
                sParms[1] = sParms[1].Replace(@"'", "*_NCS_SINGLE_QUOTES_*");
                sSQLForCount = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetIdocsCount, sParms);
              }
              sSQL += sFilterCondition;
              sSQLForCount += sFilterCondition;

              if (iCustomCriteriaId == -1)
              {
                if (iViewMode == 0 || iViewMode == 1)
                {
                  sUnionParms = new List<string>();
                  // Items placed in the folder directly are added by UNION ALL, with the
                  // folder-item condition keyed on DOC_INFO.IDOC_ID.
                  sUnionParms.Add("DOC_INFO.IDOC_ID");
                  sFolderItemCondition = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetFolderItemCondition, sUnionParms);
                  sParmsCopy[2] = sFolderItemCondition;
                  sUnionQuery = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetIdocs, sParmsCopy);
                  sUnionQuery += sFilterCondition;
                  sSQL = sSQL + "UNION ALL \r\n                                                    " + sUnionQuery;
                  sParmsCopy.RemoveAt(0);
                  sUnionQuery = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolderQueries.GetIdocsCount, sParmsCopy);
                  sUnionQuery += sFilterCondition;
                  sSQLForCount = sSQLForCount + "UNION ALL \r\n                                                    " + sUnionQuery;
                }
              }

              if (iEnableProjectsecurity == 1)
              {
                sParms = new List<string>();
                sParms2 = new List<string>();
                sParms.Add(sSQL.Replace(@"'", "*_NCS_SINGLE_QUOTES_*"));
                sParms.Add(moBaton.msLoginName);
                sParms2.Add(sSQLForCount.Replace(@"'", "*_NCS_SINGLE_QUOTES_*"));
                sParms2.Add(moBaton.msLoginName);
                if (iShowProjectDependentDocs == 1)
                {
                  sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.DocumentsWithIndependentDocuments, sParms);
                  sSQLForCount = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.DocumentsWithIndependentDocuments, sParms2);
                }
                else if (iShowProjectDependentDocs == 0)
                {
                  sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.DocumentsWithProjectSecurity, sParms);
                  sSQLForCount = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_SECURITY, (int)CEnumerator.ProjectSecurityQueries.DocumentsWithProjectSecurity, sParms2);
                }
              }

              if (sCountGroupFields != null && sCountGroupFields.Count > 0)
              {
                sGroupFields = string.Join(",", sCountGroupFields);
                // This arm always groups over the full distinct query, without cutting it to the
                // field list first.
                sGridtotalCount = "SELECT " + sGroupFields + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ")G GROUP BY " + sGroupFields;
              }

              // Paged requests default to LAST_EDITED_ON DESC and unpaged ones to ITEM_ID DESC.
              if (sFieldList.Length == 0)
              {
                if (iPageNumber > 0)
                {
                  if (sOrderByFields.Length == 0)
                    sOrderByFields = " LAST_EDITED_ON DESC";
                  sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + ",ITEM_ID) AS ROWNUM,* FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields));
                }
                else
                {
                  if (sOrderByFields.Length == 0)
                    sOrderByFields = " ITEM_ID DESC";
                  sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQL, iRowCount, ""), sOrderByFields));
                }
              }
              else if (iPageNumber > 0)
              {
                if (sOrderByFields.Length == 0)
                {
                  sOrderByFields = " LAST_EDITED_ON DESC";
                  if (!arrFieldList.Contains("LAST_EDITED_ON"))
                    sFieldList = sFieldList + ",LAST_EDITED_ON";
                }
                sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByFields + ",ITEM_ID) AS ROWNUM,* FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), 0, "") + ") ROW_NUM", iRowCount, iPageNumber), sOrderByFields));
              }
              else
              {
                if (sOrderByFields.Length == 0)
                {
                  sOrderByFields = " ITEM_ID DESC";
                  if (!arrFieldList.Contains("ITEM_ID"))
                    sFieldList = sFieldList + ",ITEM_ID";
                }
                sStatements.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFieldList), iRowCount, ""), sOrderByFields));
              }

              if (bGetCount)
                sStatements.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sSQLForCount, -1, ""), "COUNT(1) TOTAL_COUNT"));
            }
            break;
        }

        // Tag substitution runs over every final statement. The first tag becomes the user name
        // for object type 3 and the login name for all other types, and the second becomes today's
        // date. String.Replace changes every occurrence.
        if (sStatements.Count > 0)
        {
          for (int i = 0; i <= sStatements.Count - 1; i++)
          {
            if (iObjectTypeId == 3)
              sStatements[i] = sStatements[i].Replace(sTransFilter, moBaton.sUserName);
            else
              sStatements[i] = sStatements[i].Replace(sTransFilter, moBaton.msLoginName);

            sStatements[i] = sStatements[i].Replace(sTransFilter1, sERACEStaus);
          }

          // With grouping, the last statement is dropped when there are at least two, which
          // removes the count whenever one was added. The grouped count then takes its place after
          // the same tag substitution. A dropped temp-table count means nothing in this batch
          // drops the temp table.
          if (sCountGroupFields != null && sCountGroupFields.Count > 0 && sGridtotalCount.Length > 0)
          {
            if (sStatements.Count > 1)
              sStatements.RemoveAt(sStatements.Count - 1);
            if (iObjectTypeId == 3)
            {
              sGridtotalCount = sGridtotalCount.Replace(sTransFilter, moBaton.sUserName);
            }
            else
            {
              sGridtotalCount = sGridtotalCount.Replace(sTransFilter, moBaton.msLoginName);
            }
            sGridtotalCount = sGridtotalCount.Replace(sTransFilter1, sERACEStaus);
            sStatements.Add(sGridtotalCount);
          }
          try
          {
            // The whole batch runs in one GetData call with bAllowDirtyReads passed through, and
            // the tables come back in statement order.
            oDsExplorer = DBManager.GetData(sStatements, bAllowDirtyReads);

            // No data set, or one with no tables, is reported as message 63.
            if (oDsExplorer == null || oDsExplorer.Tables.Count == 0)
            {
              moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDER, 63), "");
              return iRetVal;
            }

            // A grouped count is reshaped into the plain-count layout. The new data set holds a
            // copy of the rows table, a one-row TOTAL_COUNT table with the sum of all non-null
            // GROUPED_COUNT values, and a copy of the grouped table. Groups of 4, 6 and a null
            // give 10; no groups give 0.
            if (sCountGroupFields != null && sCountGroupFields.Count > 0 && sGridtotalCount.Length > 0)
            {
              var dataTable = new DataTable();
              DataColumn col1 = new DataColumn("TOTAL_COUNT", typeof(int));
              dataTable.Columns.Add(col1);

              var Groupedcntlst = oDsExplorer.Tables[1].AsEnumerable().Where(row => row.Field<int?>("GROUPED_COUNT") != null).Select(row => row.Field<int>("GROUPED_COUNT")).ToList();
              int sum = 0;
              if (Groupedcntlst != null && Groupedcntlst.Count > 0)
              {
                sum = Groupedcntlst.Sum(x => x);
              }
              DataRow dataRow1 = dataTable.NewRow();
              dataRow1["TOTAL_COUNT"] = sum;
              dataTable.Rows.Add(dataRow1);

              DataSet nds = new DataSet();
              nds.Tables.Add(oDsExplorer.Tables[0].Copy());
              nds.Tables.Add(dataTable);
              nds.Tables.Add(oDsExplorer.Tables[1].Copy());
              oDsExplorer = nds;
            }
          }
          catch (Exception ex)
          {
            // When the batch fails and the caller supplied a filter, a field list or a sort, the
            // first statement is rerun with those parts neutralised. The wrapped filter becomes
            // AND 1 = 0, ORDER BY plus the caller's sort becomes ORDER BY ITEM_ID, and the current
            // field-list text becomes *.
            if (sFilterCondition.Length > 0 || sFieldList.Length > 0 || sOrderBy.Length > 0)
            {
              // A message containing Database connection failed. skips the probe and is rethrown
              // below.
              if (!ex.Message.Contains("Database connection failed."))
              {
                sSQL = sStatements[0];
                if (sFilterCondition.Length > 0)
                  sSQL = sSQL.Replace(sFilterCondition, " AND 1 = 0 ");
                if (sOrderBy.Length > 0)
                {
                  // sOrderBy is the caller's original sort, so a default assigned by an arm of the
                  // switch is never replaced here.
                  string sOrderByReplace = "ORDER BY " + sOrderBy;
                  sSQL = sSQL.Replace(sOrderByReplace, " ORDER BY ITEM_ID");
                }
                // sFieldList is the value after any arm rewrote or extended it, and Replace
                // changes every occurrence of that text in the statement.
                if (sFieldList.Length > 0)
                  sSQL = sSQL.Replace(sFieldList, " * ");

                try
                {
                  // With a filter present, AND 1 = 0 keeps the probe from returning rows; it only
                  // shows whether the rest of the statement runs.
                  oDsExplorer = DBManager.GetData(sSQL, bAllowDirtyReads);
                  if (oDsExplorer == null || oDsExplorer.Tables.Count == 0)
                  {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDER, 63), "");
                    return iRetVal;
                  }

                  //The query works without the filter, fields and order - so the problem is with those
                  moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDER, 57), "");
                  return iRetVal;
                }
                catch (Exception)
                {
                  // If even the neutralised statement fails, message 77 reports a failure of the
                  // folder query itself.
                  moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDER, 77), "");
                  return iRetVal;
                }
              }
            }
            // Other failures without caller input are reported as message 77. A connection failure
            // is rethrown with the same text, which the outer catch reports as message 1.
            if (!ex.Message.Contains("Database connection failed."))
            {
              moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDER, 77), "");
              return iRetVal;
            }
            else
            {
              throw new Exception(ex.Message);
            }
          }
        }

        // Reached after the batch has run, or directly when no statement was built for the object
        // type.
        iRetVal = CEnumerator.ReturnCode.Success;
      }
      catch (Exception oException)
      {
        //Define List for Messages
        oStatements = new List<string>();

        //Add the System Error Message
        oStatements.Add(oException.Message);

        // Any exception from the steps above ends here, including the thrown NucleusException and
        // a rethrown connection failure. It is reported as message 1 with the exception text as
        // its parameter, and iRetVal stays Failed.
        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDER, 1, oStatements, 1), "");
      }
      finally
      {
        // Runs on every exit, including the early returns.
        diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.AfterBizMethod);

        // Clearing the locals drops this method's references to the helpers and data sets;
        // oDsExplorer, the output, keeps whatever was assigned to it.
        diagnostics = null;
        dsTemp = null;
        dsConnection = null;
        DBManager = null;
        oStatements = null;
        sStatements = null;
        sParms = null;
        columnsList = null;
        sParms2 = null;
        dsExtRace = null;
        tools = null;
        utility = null;
        wbs = null;
      }

      // Success only when every step above completed; Failed otherwise.
      return iRetVal;
    }
  }
}
