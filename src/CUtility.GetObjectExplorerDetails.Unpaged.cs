/*
 * Builds and runs the row query and count query behind the object explorer for one key. It first
 * resolves the key to an object type through a lookup query. It then reads the user's origin code
 * list, the project security flags and, for correspondence only, a level value, all in one batched
 * call. A switch on the object type picks SQL templates, may wrap them in project security
 * templates, narrows the columns, and applies the caller's filter, row limit and descending sort.
 * It pairs each row query with a TOTAL_COUNT query, and both run together into oDsExplorer.
 * Failures become messages on the shared baton rather than exceptions thrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_MessageBank;
using Wrench_SQLBank;

namespace PelvaNix
{
  public partial class CUtility
  {
    #region "Object Explorer"
    /// <summary>
    /// Returns Successful only after the final batch yields at least one table, and Lazy for an
    /// object type with no case below. It returns Error for a negative key, a missing type row, a
    /// failed configuration or user read, any caught exception, or an empty final result. iRowCount
    /// is handed to MakeDistinct as the row limit. sFieldList is a comma-separated column list, and
    /// an empty list means all columns of the template.
    /// </summary>
    public CEnumerator.ReturnCode GetObjectExplorerDetails(
       Int32 iGenoKey
      , String sFilterCondition
      , Int32 iRowCount
      , String sFieldList
      , ref DataSet oDsExplorer
      , Boolean bAllowDirtyReads = false
      )
    {
      CDiagnostics oDiag = new CDiagnostics(ref moBaton);
      // Starts as Error so that every early return and the catch block report Error unless a later
      // step replaces it.
      CEnumerator.ReturnCode iRtnCode = CEnumerator.ReturnCode.Error;
      CDBManager oDBMngr = null;
      DataSet oDsUser = null;
      DataSet oDsLevel = null;
      DataSet oDsDispUsers = null;
      List<String> asSQLList = null;
      List<String> asParms = null;
      List<String> asCountSQLList = null;
      String asSQLSelect = String.Empty;
      String sSQLCount = String.Empty;
      String sOriginCodeList = String.Empty;
      string sLevel = string.Empty;
      String [] oObjList = null;
      string sOriginCode = String.Empty;
      string sPSec = String.Empty;
      int iEnableProjSecurity = -1;
      int iShowProjIndependentDocs = -1;
      int iObjKey = -1;
      int iGenos = 0;
      int iCorrCode = -1;
      int iDispCustLgndDesc = -1;
      int iRestrictOriginWiseDocAccess=-1;
      int iDispUserOriginCode = -1;
      
      try
      {
        oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Beginning);

        oDBMngr = new CDBManager(ref moBaton);
        bAllowDirtyReads = true;

        // Zero passes this check; only negative keys are rejected here.
        if (iGenoKey < 0)
        {
          moBaton.Messages.Add(
              CMsgManager.GetMessage(CEnumerator.Modules.Utility, 2, null, 1), "", -1, -1, "", 1, null,
              CEnumerator.MessageType.Logi_ErrorMessage, null, CEnumerator.ReturnCode.Error, null);
          return iRtnCode;
        }

        asParms = new List<String>();
        asParms.Add(iGenoKey.ToString());
        // The key is resolved to an object type through this template. If the template text comes
        // back empty, the lookup is skipped and iObjKey stays -1.
        asSQLSelect = CSQLManager.GetSQL(CEnumerator.Modules.Object, 3, asParms);
        if (asSQLSelect.Length > 0)
        {
          oDsLevel = new DataSet();
          oDsLevel = oDBMngr.GetData(asSQLSelect);
          if (oDsLevel == null || oDsLevel.Tables.Count == 0 || oDsLevel.Tables[0].Rows.Count == 0)
          {
            moBaton.Messages.Add(
                CMsgManager.GetMessage(CEnumerator.Modules.Object, 3, null, 1), "", -1, -1, "", 1, null,
                CEnumerator.MessageType.Logi_ErrorMessage, null, CEnumerator.ReturnCode.Error, null);
            return iRtnCode;
          }
          // TryParse writes 0 into iObjKey when OBJECT is not an integer. The row stays in
          // oDsLevel because the REPORT case later reads OBJECT_CATEGORY from it.
          Int32.TryParse(oDsLevel.Tables[0].Rows[0]["OBJECT"].ToString(), out iObjKey);
        }

        // Only an Error result aborts here. The throw is caught below and reported through the
        // generic message, leaving Error as the result.
        if (oDBMngr.GetFieldValue<int>("SYS_CONFIG", "DISP_CUST_LOV_DESC", ref iDispCustLgndDesc) == CEnumerator.ReturnCode.Error)
        {
          throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Utility, 217));
        }

        asParms = new List<string>();
        asSQLList = new List<string>();

        // For NOTES the assignee template is given the MEETING type instead of the resolved key.
        if (iObjKey == (int) CEnumerator.ObjectType.NOTES)
        {
          asParms.Add(((Int32)CEnumerator.ObjectType.MEETING).ToString());
        }
        else
        {
          asParms.Add(iObjKey.ToString());
        }

        // The batch holds the assignee query, the user's system settings query and, for
        // correspondence only, a third query. The results below are therefore read by position:
        // table 0, table 1 and table 2.
        asSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Assignees, 19, asParms));
        asParms.Clear();
        asParms.Add(moBaton.msLoginName);
        asSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.System, 2, asParms));

        if (iObjKey == (Int32)CEnumerator.ObjectType.CORRESPONDENCE)
        {
          asParms = new List<string>();
          asParms.Add("GD");
          asParms.Add(0.ToString());
          asSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Object, 1, asParms));
        }

        if (asSQLList.Count > 0)
        {
          oDsUser = new DataSet();
          oDsUser = oDBMngr.GetData(asSQLList);
          if (oDsUser != null && oDsUser.Tables.Count > 0 && oDsUser.Tables[0].Rows.Count > 0)
          {
            sOriginCodeList = oDsUser.Tables[0].Rows[0]["CHAR_LIST"].ToString();
            if (sOriginCodeList.Length > 0)
            {
              // Single quotes are swapped for the marker string first, the same marker used
              // wherever text is nested inside another template below. Then a comma is prefixed,
              // so a list X,Y becomes ",X,Y". An empty list stays empty and gets no comma.
              sOriginCodeList = sOriginCodeList.Replace("'", "*_NCS_SINGLE_QUOTES_*");
              sOriginCodeList = "," + sOriginCodeList;
            }
          }
          if (oDsUser != null && oDsUser.Tables.Count > 1 && oDsUser.Tables[1].Rows.Count > 0)
          {
            // Both flags stay -1 when the second table is missing or empty, so no security wrapper
            // is applied later. A non-numeric value reads as 0.
            Int32.TryParse(oDsUser.Tables[1].Rows[0]["ENABLE_PROJ_SECURITY"].ToString(), out iEnableProjSecurity);
            Int32.TryParse(oDsUser.Tables[1].Rows[0]["SHOW_PROJ_INDEPENDENT_DOCS"].ToString(), out iShowProjIndependentDocs);
          }
          if (oDsUser != null && oDsUser.Tables.Count > 2 && oDsUser.Tables[2].Rows.Count > 0)
          {
            // sLevel is filled only when a third table comes back, which only the correspondence
            // batch asks for; otherwise it stays empty.
            sLevel = oDsUser.Tables[2].Rows[0]["LEVEL"].ToString();
          }
          oDsUser = null;
        }

        // A COMPONENT filter gets no WHERE prefix, while any other non-empty filter does, so
        // "STATUS = 1" becomes " WHERE STATUS = 1". A null filter throws here and is reported
        // through the catch block.
        if (iObjKey != (int)CEnumerator.ObjectType.COMPONENT && sFilterCondition.Length > 0)
        {
          sFilterCondition = " WHERE " + sFilterCondition;
        }

        if (sFilterCondition.Length > 0)
        {
          // Every opening bracket becomes "[[]", the SQL Server LIKE escape for a literal bracket,
          // and "[[]1]" is then turned back so a "[1]" token survives. For example, "NAME LIKE
          // 'A[B%'" becomes "NAME LIKE 'A[[]B%'", while "X[1]" stays "X[1]".
          sFilterCondition = sFilterCondition.Replace("[", "[[]");
          sFilterCondition = sFilterCondition.Replace("[[]1]", "[1]");
        }

        // The list is cleared so that it now collects only the row query and then the count query
        // for the chosen type, in that order.
        asSQLList.Clear();
        // Contains below matches split entries exactly and case-sensitively. "ITEM_ID" is found in
        // "TITLE,ITEM_ID" but not in "TITLE, ITEM_ID". A null field list throws here.
        oObjList = sFieldList.Split(',');
        switch (iObjKey)
        {
          // In this case per-key settings pick between two base templates, an origin-wise
          // restriction may add a project filter, and project security may wrap both queries.
          case (int)CEnumerator.ObjectType.CORRESPONDENCE:
            asParms = new List<string>();
            iGenos = 0;
            iCorrCode = -1;
            asParms.Add(iGenoKey.ToString());
            // GENO_CORRES and CORR_SOURCE stay 0 and -1 when this lookup returns no row, which
            // sends control to the general template branch below.
            asSQLSelect = CSQLManager.GetSQL(CEnumerator.Modules.Utility, 86, asParms);
            oDsDispUsers = new DataSet();
            if (asSQLSelect.Length > 0)
            {
              oDsDispUsers = oDBMngr.GetData(asSQLSelect);
              if (oDsDispUsers != null && oDsDispUsers.Tables.Count > 0 && oDsDispUsers.Tables[0].Rows.Count > 0)
              {
                Int32.TryParse(oDsDispUsers.Tables[0].Rows[0]["GENO_CORRES"].ToString(), out iGenos);
                Int32.TryParse(oDsDispUsers.Tables[0].Rows[0]["CORR_SOURCE"].ToString(), out iCorrCode);
              }
            }
            // Any result other than Successful aborts with message 401 and Error. The earlier
            // configuration read aborts only on Error.
            if (oDBMngr.GetFieldValue<int>("CONFIG_DOC", "RESTRICT_ORIGIN_WISE_DOC_ACCESS", ref iRestrictOriginWiseDocAccess) != CEnumerator.ReturnCode.Successful)
            {
              moBaton.Messages.Add(
                  CMsgManager.GetMessage(CEnumerator.Modules.System, 401, null, 1), "", -1, -1, "", 1, null,
                  CEnumerator.MessageType.Logi_ErrorMessage, null, CEnumerator.ReturnCode.Error, null);
              return iRtnCode;
            }
            // With the restriction on, the login user's discipline and origin codes are read
            // through the same system settings template, narrowed to those two columns. A user
            // with no row aborts the call.
            if (iRestrictOriginWiseDocAccess == 1)
            {
              asParms.Clear();
              asParms.Add(moBaton.msLoginName);
              oDsDispUsers = null;
              oDsDispUsers = new DataSet();
              oDsDispUsers = oDBMngr.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.System, 2, asParms), "DISPLN_CODE,ORIGIN_CODE"));
              if (oDsDispUsers == null || oDsDispUsers.Tables.Count <= 0 || oDsDispUsers.Tables[0].Rows.Count <= 0)
              {
                moBaton.Messages.Add(
                    CMsgManager.GetMessage(CEnumerator.Modules.System, 237, null, 1), "", -1, -1, "", 1, null,
                    CEnumerator.MessageType.Logi_ErrorMessage, null, CEnumerator.ReturnCode.Error, null);
                return iRtnCode;
              }
              sOriginCode = oDsDispUsers.Tables[0].Rows[0]["ORIGIN_CODE"].ToString().Trim();
              // An unknown or empty code leaves iDispUserOriginCode at -1.
              switch (sOriginCode)
              {
                case "I":
                  iDispUserOriginCode = (int)CEnumerator.Source.In;
                  break;
                case "V":
                  iDispUserOriginCode = (int)CEnumerator.Source.Via;
                  break;
                case "C":
                  iDispUserOriginCode = (int)CEnumerator.Source.Cc;
                  break;
                case "O":
                  iDispUserOriginCode = (int)CEnumerator.Source.Out;
                  break;
                default:
                  break;
              }
              // Every code except "I", including an unknown one carried as -1, builds the project
              // filter sPSec from the discipline code and origin value. For "I", or with the
              // restriction off, sPSec stays empty.
              if (iDispUserOriginCode != (int)CEnumerator.Source.In)
              {
                asParms.Clear();
                asParms.Add(oDsDispUsers.Tables[0].Rows[0]["DISPLN_CODE"].ToString());
                asParms.Add(iDispUserOriginCode.ToString());
                sPSec = CSQLManager.GetSQL(CEnumerator.Modules.Project, 72, asParms);
              }
            }
            // When both values are 1, the select uses template 85 with the login name and the
            // count gets an empty second argument. Otherwise template 7 receives the level and the
            // escaped project filter.
            if (iGenos == 1 && iCorrCode == 1)
            {
              asParms.Clear();
              asParms.Add(sOriginCodeList);
              asParms.Add(iGenoKey.ToString());
              asParms.Add(moBaton.msLoginName);
              asSQLSelect = CSQLManager.GetSQL(CEnumerator.Modules.Utility, 85, asParms);
              asParms.Clear();
              asParms.Add(iGenoKey.ToString());
              asParms.Add(String.Empty);
              sSQLCount = CSQLManager.GetSQL(CEnumerator.Modules.Utility, 8, asParms);
            }
            else
            {
              asParms.Clear();
              asParms.Add(sOriginCodeList);
              asParms.Add(iGenoKey.ToString());
              asParms.Add(sLevel);
              asParms.Add(sPSec.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
              asSQLSelect = CSQLManager.GetSQL(CEnumerator.Modules.Utility, 7, asParms);
              // Trace of the two removals: [origin list, key, level, filter] loses index 0 to give
              // [key, level, filter], then index 1 to give [key, filter]. The count template thus
              // gets the key and the project filter in the slots the other branch fills with the
              // key and an empty string.
              asParms.RemoveAt(0);
              asParms.RemoveAt(1);
              sSQLCount = CSQLManager.GetSQL(CEnumerator.Modules.Utility, 8, asParms);
            }
            // With project security on, the select and count texts are quote-escaped and passed
            // with the login name into wrapper templates. Wrapper 46 is used when
            // project-independent documents are shown and 45 when they are not; any other flag
            // value leaves both queries unwrapped.
            if (iEnableProjSecurity==1)
            {
              asParms.Clear();
              asCountSQLList = new List<String>();
              asParms.Add(asSQLSelect.Replace("'","*_NCS_SINGLE_QUOTES_*"));
              asParms.Add(moBaton.msLoginName);
              asCountSQLList.Add(sSQLCount.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
              asCountSQLList.Add(moBaton.msLoginName);
              if (iShowProjIndependentDocs == 1)
              {
                asSQLSelect = CSQLManager.GetSQL(CEnumerator.Modules.Utility, 46, asParms);
                sSQLCount = CSQLManager.GetSQL(CEnumerator.Modules.Utility, 46, asCountSQLList);
              }
              else if (iShowProjIndependentDocs == 0)
              {
                asSQLSelect = CSQLManager.GetSQL(CEnumerator.Modules.Utility, 45, asParms);
                sSQLCount = CSQLManager.GetSQL(CEnumerator.Modules.Utility, 45, asCountSQLList);
              }
            }
            // An empty field list keeps all template columns. The query is made distinct with
            // iRowCount, the filter is appended, and rows are sorted by CREATED_ON descending.
            if (sFieldList.Length == 0)
            {
              asSQLList.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(asSQLSelect, iRowCount) + sFilterCondition, "CREATED_ON DESC", CEnumerator.DBManager.OrderBy.DESC));
            }
            else
            {
              // The sort column is appended when absent so it is selected along with the caller's
              // columns; for example, "TITLE" becomes "TITLE,CREATED_ON".
              if (!oObjList.Contains("CREATED_ON"))
              {
                sFieldList += ",CREATED_ON";
              }
              asSQLList.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(asSQLSelect, sFieldList), iRowCount) + sFilterCondition, "CREATED_ON DESC", CEnumerator.DBManager.OrderBy.DESC));
            }
            // The count query reuses the same filter and replaces the selected columns with
            // COUNT(1) TOTAL_COUNT. It is the second query of the batch, after the row query.
            asSQLList.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sSQLCount) + sFilterCondition, "COUNT(1) TOTAL_COUNT"));
            break;

          // Drawings use no project security wrapper, and the key is passed to both templates. In
          // the field list branch, the filter is appended before MakeDistinct applies the row
          // limit.
          case (int)CEnumerator.ObjectType.DRAWING:
            asParms = new List<string>();
            asParms.Add(sOriginCodeList);
            asParms.Add(iGenoKey.ToString());
            if (sFieldList.Length == 0)
            {
              asSQLList.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.Utility, 11, asParms), iRowCount) + sFilterCondition, "ITEM_ID DESC", CEnumerator.DBManager.OrderBy.DESC));
            }
            else
            {
              if (!oObjList.Contains("ITEM_ID"))
              {
                sFieldList += ",ITEM_ID";
              }
              asSQLList.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Utility, 11, asParms), sFieldList) + sFilterCondition, iRowCount), "ITEM_ID DESC", CEnumerator.DBManager.OrderBy.DESC));
            }

            // Removing index 0 turns [origin list, key] into [key], the only argument of the count
            // template.
            asParms.RemoveAt(0);
            // Here the filter is appended after FilterFields rather than before it.
            asSQLList.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.Utility, 12, asParms)), "COUNT(1) TOTAL_COUNT") + sFilterCondition);
            break;
          // Master drawings, and transmittals below, take only the origin list for the select and
          // no arguments for the count. Their security wrappers are chosen by the
          // project-independent flag: 48 or 47 here, 50 or 49 for transmittals.
          case (int)CEnumerator.ObjectType.MASTER_DRAWING:
            asParms = new List<string>();
            asParms.Add(sOriginCodeList);
            asSQLSelect = CSQLManager.GetSQL(CEnumerator.Modules.Utility, 15, asParms);
            sSQLCount = CSQLManager.GetSQL(CEnumerator.Modules.Utility, 16);
            if (iEnableProjSecurity == 1)
            {
              asParms.Clear();
              asCountSQLList = new List<String>();
              asParms.Add(asSQLSelect.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
              asParms.Add(moBaton.msLoginName);
              asCountSQLList.Add(sSQLCount.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
              asCountSQLList.Add(moBaton.msLoginName);
              if (iShowProjIndependentDocs == 1)
              {
                asSQLSelect = CSQLManager.GetSQL(CEnumerator.Modules.Utility, 48, asParms);
                sSQLCount = CSQLManager.GetSQL(CEnumerator.Modules.Utility, 48, asCountSQLList);
              }
              else if (iShowProjIndependentDocs == 0)
              {
                asSQLSelect = CSQLManager.GetSQL(CEnumerator.Modules.Utility, 47, asParms);
                sSQLCount = CSQLManager.GetSQL(CEnumerator.Modules.Utility, 47, asCountSQLList);
              }
            }
            if (sFieldList.Length == 0)
            {
              asSQLList.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(asSQLSelect, iRowCount) + sFilterCondition, "ITEM_ID DESC", CEnumerator.DBManager.OrderBy.DESC));
            }
            else
            {
              if (!oObjList.Contains("ITEM_ID"))
              {
                sFieldList += ",ITEM_ID";
              }
              asSQLList.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(asSQLSelect, sFieldList), iRowCount) + sFilterCondition, "ITEM_ID DESC", CEnumerator.DBManager.OrderBy.DESC));
            }

            asSQLList.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sSQLCount) + sFilterCondition, "COUNT(1) TOTAL_COUNT"));
            break;
          case (int)CEnumerator.ObjectType.TRANSMITTAL:
            asParms = new List<string>();
            asParms.Add(sOriginCodeList);
            asSQLSelect = CSQLManager.GetSQL(CEnumerator.Modules.Utility, 19, asParms);
            sSQLCount = CSQLManager.GetSQL(CEnumerator.Modules.Utility, 20);
            if (iEnableProjSecurity == 1)
            {
              asParms.Clear();
              asCountSQLList = new List<String>();
              asParms.Add(asSQLSelect.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
              asParms.Add(moBaton.msLoginName);
              asCountSQLList.Add(sSQLCount.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
              asCountSQLList.Add(moBaton.msLoginName);
              if (iShowProjIndependentDocs == 1)
              {
                asSQLSelect = CSQLManager.GetSQL(CEnumerator.Modules.Utility, 50, asParms);
                sSQLCount = CSQLManager.GetSQL(CEnumerator.Modules.Utility, 50, asCountSQLList);
              }
              else if (iShowProjIndependentDocs == 0)
              {
                asSQLSelect = CSQLManager.GetSQL(CEnumerator.Modules.Utility, 49, asParms);
                sSQLCount = CSQLManager.GetSQL(CEnumerator.Modules.Utility, 49, asCountSQLList);
              }
            }
            if (sFieldList.Length == 0)
            {
              asSQLList.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(asSQLSelect, iRowCount) + sFilterCondition, "ITEM_ID DESC", CEnumerator.DBManager.OrderBy.DESC));
            }
            else
            {
              if (!oObjList.Contains("ITEM_ID"))
              {
                sFieldList += ",ITEM_ID";
              }
              asSQLList.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(asSQLSelect, sFieldList), iRowCount) + sFilterCondition, "ITEM_ID DESC", CEnumerator.DBManager.OrderBy.DESC));
            }

            asSQLList.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sSQLCount) + sFilterCondition, "COUNT(1) TOTAL_COUNT"));
            break;
          // The select gets [origin list, key] and, after index 0 is removed, the count gets
          // [key]. The security wrapper is always 51, whatever the project-independent flag says.
          case (int)CEnumerator.ObjectType.MEETING:
            asParms = new List<string>();
            asParms.Add(sOriginCodeList);
            asParms.Add(iGenoKey.ToString());
            asSQLSelect = CSQLManager.GetSQL(CEnumerator.Modules.Utility, 23, asParms);
            asParms.RemoveAt(0);
            sSQLCount = CSQLManager.GetSQL(CEnumerator.Modules.Utility, 24, asParms);
            if (iEnableProjSecurity == 1)
            {
              asParms.Clear();
              asParms.Add(asSQLSelect.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
              asParms.Add(moBaton.msLoginName);
              asCountSQLList = new List<String>();
              asCountSQLList.Add(sSQLCount.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
              asCountSQLList.Add(moBaton.msLoginName);
              asSQLSelect = CSQLManager.GetSQL(CEnumerator.Modules.Utility, 51, asParms);
              sSQLCount = CSQLManager.GetSQL(CEnumerator.Modules.Utility, 51, asCountSQLList);
            }
            if (sFieldList.Length == 0)
            {
              asSQLList.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(asSQLSelect, iRowCount) + sFilterCondition, "ITEM_ID DESC", CEnumerator.DBManager.OrderBy.DESC));
            }
            else
            {
              if (!oObjList.Contains("ITEM_ID"))
              {
                sFieldList += ",ITEM_ID";
              }
              asSQLList.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(asSQLSelect, sFieldList), iRowCount) + sFilterCondition, "ITEM_ID DESC", CEnumerator.DBManager.OrderBy.DESC));
            }

            asSQLList.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sSQLCount) + sFilterCondition, "COUNT(1) TOTAL_COUNT"));
            break;
          // Notes take only the origin list and, like meetings, use a single wrapper, 52,
          // regardless of the project-independent flag.
          case (int)CEnumerator.ObjectType.NOTES:
            asParms = new List<string>();
            asParms.Add(sOriginCodeList);
            asSQLSelect = CSQLManager.GetSQL(CEnumerator.Modules.Utility, 27, asParms);
            sSQLCount = CSQLManager.GetSQL(CEnumerator.Modules.Utility, 28);
            if (iEnableProjSecurity == 1)
            {
              asParms.Clear();
              asParms.Add(asSQLSelect.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
              asParms.Add(moBaton.msLoginName);
              asCountSQLList = new List<String>();
              asCountSQLList.Add(sSQLCount.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
              asCountSQLList.Add(moBaton.msLoginName);
              asSQLSelect = CSQLManager.GetSQL(CEnumerator.Modules.Utility, 52, asParms);
              sSQLCount = CSQLManager.GetSQL(CEnumerator.Modules.Utility, 52, asCountSQLList);
            }
            if (sFieldList.Length == 0)
            {
              asSQLList.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(asSQLSelect, iRowCount) + sFilterCondition, "ITEM_ID DESC", CEnumerator.DBManager.OrderBy.DESC));
            }
            else
            {
              if (!oObjList.Contains("ITEM_ID"))
              {
                sFieldList += ",ITEM_ID";
              }
              asSQLList.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(asSQLSelect, sFieldList), iRowCount) + sFilterCondition, "ITEM_ID DESC", CEnumerator.DBManager.OrderBy.DESC));
            }

            asSQLList.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sSQLCount) + sFilterCondition, "COUNT(1) TOTAL_COUNT"));
            break;

          // Forms use fixed templates with no arguments, no origin list and no project security.
          case (int)CEnumerator.ObjectType.FORM:
            if (sFieldList.Length == 0)
            {
              asSQLList.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.Utility, 37), iRowCount) + sFilterCondition, "ITEM_ID DESC", CEnumerator.DBManager.OrderBy.DESC));
            }
            else
            {
              if (!oObjList.Contains("ITEM_ID"))
              {
                sFieldList += ",ITEM_ID";
              }
              asSQLList.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Utility, 37), sFieldList), iRowCount) + sFilterCondition, "ITEM_ID DESC", CEnumerator.DBManager.OrderBy.DESC));
            }

            asSQLList.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.Utility, 38)) + sFilterCondition, "COUNT(1) TOTAL_COUNT"));
            break;
          case (int)CEnumerator.ObjectType.REPORT:
            asParms = new List<string>();
            asParms.Add(sOriginCodeList);
            // The category comes from the type lookup row read at the start. The count template
            // receives only this category once index 0 is removed.
            asParms.Add(oDsLevel.Tables[0].Rows[0]["OBJECT_CATEGORY"].ToString());

            if (sFieldList.Length == 0)
            {
              asSQLList.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.Utility, 31, asParms), iRowCount) + sFilterCondition, "CREATED_ON DESC", CEnumerator.DBManager.OrderBy.DESC));
            }
            else
            {
              if (!oObjList.Contains("CREATED_ON"))
              {
                sFieldList += ",CREATED_ON";
              }
              asSQLList.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Utility, 31, asParms), sFieldList), iRowCount) + sFilterCondition, "CREATED_ON DESC", CEnumerator.DBManager.OrderBy.DESC));
            }

            asParms.RemoveAt(0);
            asSQLList.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.Utility, 32, asParms)) + sFilterCondition, "COUNT(1) TOTAL_COUNT"));
            break;
          // Circulars take no template arguments. asParms here is the list left from the settings
          // batch, cleared before reuse, and the wrapper is always 53.
          case (int)CEnumerator.ObjectType.CIRCULAR:
            asSQLSelect = CSQLManager.GetSQL(CEnumerator.Modules.Utility, 35);
            sSQLCount = CSQLManager.GetSQL(CEnumerator.Modules.Utility, 36);
            if (iEnableProjSecurity == 1)
            {
              asParms.Clear();
              asParms.Add(asSQLSelect.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
              asParms.Add(moBaton.msLoginName);
              asCountSQLList = new List<String>();
              asCountSQLList.Add(sSQLCount.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
              asCountSQLList.Add(moBaton.msLoginName);
              asSQLSelect = CSQLManager.GetSQL(CEnumerator.Modules.Utility, 53, asParms);
              sSQLCount = CSQLManager.GetSQL(CEnumerator.Modules.Utility, 53, asCountSQLList);
            }
            if (sFieldList.Length == 0)
            {
              asSQLList.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(asSQLSelect, iRowCount) + sFilterCondition, "ITEM_ID DESC", CEnumerator.DBManager.OrderBy.DESC));
            }
            else
            {
              if (!oObjList.Contains("ITEM_ID"))
              {
                sFieldList += ",ITEM_ID";
              }
              asSQLList.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(asSQLSelect, sFieldList), iRowCount) + sFilterCondition, "ITEM_ID DESC", CEnumerator.DBManager.OrderBy.DESC));
            }

            asSQLList.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sSQLCount) + sFilterCondition, "COUNT(1) TOTAL_COUNT"));
            break;
          // Types without a case, COMPONENT included, return Lazy and run no query, because the
          // empty select text skips the block below.
          default:
            iRtnCode = CEnumerator.ReturnCode.Lazy;
            asSQLSelect = String.Empty;
            break;
        }

        // The drawing, form and report cases never assign asSQLSelect. For them this check passes
        // on the type lookup SQL still held from the start of the method, which is non-empty
        // whenever that lookup ran.
        if (asSQLSelect.Length > 0)
        {
          // Both queries go in one call with bAllowDirtyReads, which is true by this point. A null
          // or table-less result is Error with message 221, while tables with no rows still count
          // as Successful.
          oDsExplorer = oDBMngr.GetData(asSQLList, bAllowDirtyReads);
          if (oDsExplorer == null || oDsExplorer.Tables.Count == 0)
          {
            moBaton.Messages.Add(
                CMsgManager.GetMessage(CEnumerator.Modules.Utility, 221, null, 1), "", -1, -1, "", 1, null,
                CEnumerator.MessageType.Logi_ErrorMessage, null, CEnumerator.ReturnCode.Error, null);
            return iRtnCode;
          }
          iRtnCode = CEnumerator.ReturnCode.Successful;
        }
      }
      catch (Exception oEx)
      {
        // Any exception, including a null filter or field list and the configuration throw above,
        // is reported with its text through message 1, and the return value stays Error.
        asParms = new List<string>();
        asParms.Add(oEx.Message);
        moBaton.Messages.Add(
            CMsgManager.GetMessage(CEnumerator.Modules.Utility, 1, asParms, 1), "", -1, -1, "", 1, null,
            CEnumerator.MessageType.Logi_ErrorMessage, null, CEnumerator.ReturnCode.Error, null);
      }
      finally
      {
        // The closing diagnosis runs on every path, including the early returns inside the try
        // block.
        oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Ending);
        oDiag = null;
        oDsLevel = null;
        oDsDispUsers = null;
        asSQLList = null;
        oDBMngr = null;
        asParms = null;
        oDsUser = null;
        asCountSQLList = null;
      }

      return iRtnCode;
    }
    #endregion
  }
}
