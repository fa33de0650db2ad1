/*
 * Builds search SQL and turns full-text content hits into a file-id filter. MakeQueryCreation
 * picks a stored SQL template by searchable object type and fills it with the caller's columns,
 * joins, where clause and field list. For documents it also adds visibility and keyword joins, and
 * optionally a union with revision rows. It may then wrap the query in a project-security
 * template, derives a count query from it, and finally wraps the main query for row numbering and
 * paging. ContentSearch reads the current server's settings and runs a content search either
 * in-process or through a remote file service, then collects file ids from the hit file names into
 * an OR filter. Both methods report errors into moBaton.Messages and return the exception code
 * unless they reach their final success step.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using System.IO;
using Wrench_FileManager;
using System.Net;
using System.Text.RegularExpressions;
using System.Data.SqlClient;
using System.Web;
using Newtonsoft.Json;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CSearch
    {
        #region MakeQueryCreation
        /// <summary>
        /// This method is used to make query creation.
        /// </summary>
        private CEnumerator.ReturnCode MakeQueryCreation(CEnumerator.Search.SearchType eSearchType, CEnumerator.Search.SearchableObject eObjectType, int iRowCount, int iPageNumber, string sBaseQueryColums, string sQueryJoin, string sWhereClause, string sOrderByClause, string sExpectedFields, string sKeyWordSearchValue, bool bPersonalFolderSearch, ref string sQuery, ref string sCountQuery)
        {
            CDiagnostics loDiag = new CDiagnostics(ref moBaton);
            CDBManager loDBManager = new CDBManager(ref moBaton);
            // Starts as the exception code so that every early return and every caught exception
            // reports failure; only the last statement of the try block switches it to success.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.RC_AN_EXCEPTION_OCCURED;
            List<string> loMessage = null;
            List<string> TempLoMessage = null;
            List<string> loDtMessage = null;
            List<string> TempLoMessage1 = null;
            string lssql = string.Empty;
            string lsSQl = string.Empty;
            DataSet loDs = null;
            // Default full-text table function; it becomes FREETEXTTABLE when the keyword contains
            // a plus sign, and the chosen name is the second fill value of template 43.
            string sContainsTable = "CONTAINSTABLE";
            string lSQLwbsdisplay = string.Empty;
            int liWbsdisplaystyle = 0;
            string sUsrVisiQry = string.Empty;
            string sVisibilityQry = string.Empty;
            DataSet oUsrProjSecurityDs = null;
            // Receives the user's ENABLE_PROJ_SECURITY value; a failed lookup is forced to 0
            // below, so a read error acts as if the user had no project security.
            int iPersonalsrch = 0;
            bool bPersonnelOwndDocChk = false;
            int iusrvisichk = 0;
            string sUsrProjSecVisibilityQuery = string.Empty;
            CUtility loUtility = new CUtility(ref moBaton);

            try
            {
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BEGIN);

                if (eObjectType.Equals(CEnumerator.Search.SearchableObject.DOCUMENT))
                {
                    #region Object Document
                    // Parameter set that limits the USER_MSTR lookup to the row whose login name
                    // equals the current login.
                    oUsrProjSecurityDs = new DataSet();
                    CSQLManager.MakeParm(ref oUsrProjSecurityDs, Parm.LOGIN_NAME, CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EQUALS);
                    if ((loDBManager.GetFieldValue("USER_MSTR", "ENABLE_PROJ_SECURITY", ref iPersonalsrch, oUsrProjSecurityDs) != CEnumerator.ReturnCode.RC_SUCCESS))
                    {
                        iPersonalsrch = 0;
                    }
                    if (iPersonalsrch == 1)
                    {
                        bPersonnelOwndDocChk = true;
                    }
                    // The system-wide visibility flag is read without a parameter set; as with the
                    // user flag, a failed read is treated as 0.
                    if ((loDBManager.GetFieldValue("SYS_CONFIG", "RESTRICT_DOC_VISIBLITY_TO_USER", ref iusrvisichk, (DataSet)null) != CEnumerator.ReturnCode.RC_SUCCESS))
                    {
                        iusrvisichk = 0;
                    }
                    // Only a value of exactly 1 builds a visibility fragment; any other value
                    // leaves sVisibilityQry empty, and that empty string is still passed as the
                    // fifth value of template 44.
                    if (iusrvisichk == 1)
                    {
                        // The project-security fragment (template 352) is built only for users
                        // with project security; otherwise sUsrProjSecVisibilityQuery stays empty
                        // and template 351 gets an empty second value.
                        if (bPersonnelOwndDocChk)
                        {
                            loMessage = new List<string>();
                            loMessage.Add("DOC_INFO.ORDER_ID");
                            loMessage.Add(moBaton.msLoginName);
                            sUsrProjSecVisibilityQuery = CSQLManager.GetSQL(Modules.QUERYBUILDER, 352, loMessage);
                            // Single quotes are converted to Tags.NCS_SINGLE_QUOTES before the
                            // fragment is nested as a fill value of another template; the join and
                            // column fragments below get the same conversion.
                            sUsrProjSecVisibilityQuery = sUsrProjSecVisibilityQuery.Replace("'", Tags.NCS_SINGLE_QUOTES);
                        }
                        loMessage = new List<string>();
                        loMessage.Add(moBaton.msLoginName);
                        loMessage.Add(sUsrProjSecVisibilityQuery);
                        sVisibilityQry = CSQLManager.GetSQL(Modules.QUERYBUILDER, 351, loMessage);
                        sVisibilityQry = sVisibilityQry.Replace("'", Tags.NCS_SINGLE_QUOTES);
                    }

                    // Keyword searches that carry a document type get one extra join (template 40)
                    // and extra columns (template 41) before the main template is filled.
                    if (eSearchType.Equals(CEnumerator.Search.SearchType.KeywordSearchWithDocType))
                    {
                        sQueryJoin = sQueryJoin + " " + CSQLManager.GetSQL(CEnumerator.Modules.SEARCH, 40);
                        sBaseQueryColums = sBaseQueryColums + " , " + CSQLManager.GetSQL(CEnumerator.Modules.SEARCH, 41);
                        // This is a plain substring test, so any mention of ASSOCIATIONTYPE in the
                        // caller's where clause suppresses the default filter over seven
                        // association kinds.
                        if (!sWhereClause.Contains(AttributeName.ASSOCIATIONTYPE))
                        {
                            sWhereClause += " AND ASSOCIATION_TYPE IN(" + (int)CEnumerator.Association.AF_ADDITIONAL_FILE + "," + (int)CEnumerator.Association.AF_GENERIC + "," + (int)CEnumerator.Association.AF_TRANSMITTAL + "," + (int)CEnumerator.Association.AF_NORMAL + "," + (int)CEnumerator.Association.AF_CORRESPONDENCE + "," + (int)CEnumerator.Association.AF_DISCOUTING+ "," + (int)CEnumerator.Association.AF_COMMENTS + ")";
                        }

                        // The two names are joined by a space, not a comma, so in SQL the second
                        // name reads as an alias of the first column.
                        sExpectedFields += ", " + AttributeName.IDOCID + " " + AttributeName.LINK_OBJECT_ID;
                        if (!sExpectedFields.Contains(AttributeName.ASSOCIATIONTYPE))
                            sExpectedFields += "," + AttributeName.ASSOCIATIONTYPE;
                    }
                    // Both appends happen only when the field list is non-empty, so an empty
                    // sExpectedFields stays empty; the Contains checks are substring tests and do
                    // not add a name twice.
                    if (sExpectedFields.Length > 0 && !sExpectedFields.Contains(AttributeName.DOCTYPE))
                        sExpectedFields += ", " + AttributeName.DOCTYPE;

                    if (sExpectedFields.Length > 0 && !sExpectedFields.Contains(AttributeName.ISDEPENDENT))
                        sExpectedFields += ", " + AttributeName.ISDEPENDENT;

                    // Keyword normalising, traced: "a+b%" becomes "a b" and switches to
                    // FREETEXTTABLE, then "a b*"; a single character "x" becomes "x*". The length
                    // test runs after the replacements.
                    if (sKeyWordSearchValue.Length > 0)
                    {
                        if (sKeyWordSearchValue.Contains("+"))
                        {
                            sKeyWordSearchValue = sKeyWordSearchValue.Replace("+", " ");
                            sContainsTable = "FREETEXTTABLE";
                        }
                        if (sKeyWordSearchValue.Contains("%"))
                        {
                            sKeyWordSearchValue = sKeyWordSearchValue.Replace("%", "*");
                        }
                        if (sKeyWordSearchValue.Length == 1)
                        {
                            sKeyWordSearchValue = sKeyWordSearchValue + "*";
                        }
                        // Quotes are doubled before the keyword goes into template 43; the whole
                        // join is then converted at the next quote replacement along with
                        // everything else in it.
                        sKeyWordSearchValue = sKeyWordSearchValue.Replace("'", "''");
                        // Template 42 is appended first and template 43 second, the latter filled
                        // with the normalised keyword and the table function name in that order.
                        sQueryJoin = sQueryJoin + " " + CSQLManager.GetSQL(CEnumerator.Modules.SEARCH, 42);
                        loMessage = new List<string>();
                        loMessage.Add(sKeyWordSearchValue);
                        loMessage.Add(sContainsTable);
                        sQueryJoin = sQueryJoin + " " + CSQLManager.GetSQL(CEnumerator.Modules.SEARCH, 43, loMessage);
                    }
                    // After this, the join and column fragments carry no raw single quotes; the
                    // where clause and field list are passed unchanged.
                    sQueryJoin = sQueryJoin.Replace("'", Tags.NCS_SINGLE_QUOTES);
                    sBaseQueryColums = sBaseQueryColums.Replace("'", Tags.NCS_SINGLE_QUOTES);

                    loMessage = new List<string>();
                    loMessage.Add(sExpectedFields);
                    loMessage.Add(sBaseQueryColums);
                    loMessage.Add(sQueryJoin);
                    loMessage.Add(sWhereClause);
                    loMessage.Add(sVisibilityQry);
                    // Template 44 receives five values in a fixed order: fields, columns, join,
                    // where clause, visibility fragment.
                    sQuery = CSQLManager.GetSQL(Modules.SEARCH, 44, loMessage);

                    // Include revisioned documents
                    if (eSearchType.Equals(CEnumerator.Search.SearchType.KeywordSearchWithDocType) && !bPersonalFolderSearch)
                    {
                        // The replace chain is order-sensitive. Renaming DOC_INFO to DOC_INFO_REV
                        // also turns DOC_INFO_ASSO into DOC_INFO_REV_ASSO and DOC_INFO_LINKS into
                        // DOC_INFO_REV_LINKS, and the next two lines undo both. The full-text
                        // function is pointed back at DOC_INFO, and a name already ending in _REV
                        // becomes DOC_INFO_REV_REV and is folded back.
                        lsSQl = sQuery;
                        lsSQl = lsSQl.Replace("DOC_INFO", "DOC_INFO_REV");
                        lsSQl = lsSQl.Replace("DOC_INFO_REV_ASSO", "DOC_INFO_ASSO");
                        lsSQl = lsSQl.Replace("DOC_INFO_REV_LINKS", "DOC_INFO_LINKS");
                        lsSQl = lsSQl.Replace("LEFT JOIN(CONTAINSTABLE(DOC_INFO_REV,", "LEFT JOIN(CONTAINSTABLE(DOC_INFO,");
                        lsSQl = lsSQl.Replace("LEFT JOIN(FREETEXTTABLE(DOC_INFO_REV,", "LEFT JOIN(FREETEXTTABLE(DOC_INFO,");
                        lsSQl = lsSQl.Replace("DOC_INFO_REV_REV", "DOC_INFO_REV");
                        // UNION, as opposed to UNION ALL, drops rows that are identical in both
                        // halves; personal folder searches never get the revision half.
                        sQuery = sQuery + " UNION " + lsSQl;
                    }
                    #endregion
                }
                else if (eObjectType == CEnumerator.Search.SearchableObject.COMMENT)
                {
                    #region Object Comment
                    // Advanced comment searches use template 45 with quote conversion, and Comment
                    // searches use template 77 without it. Any other search type leaves sQuery at
                    // the value the caller passed in.
                    if (eSearchType == CEnumerator.Search.SearchType.Advanced)
                    {
                        sQueryJoin = sQueryJoin.Replace("'", Tags.NCS_SINGLE_QUOTES);
                        sBaseQueryColums = sBaseQueryColums.Replace("'", Tags.NCS_SINGLE_QUOTES);

                        loMessage = new List<string>();
                        loMessage.Add(sExpectedFields);
                        loMessage.Add(sBaseQueryColums);
                        loMessage.Add(sQueryJoin);
                        loMessage.Add(sWhereClause);

                        sQuery = CSQLManager.GetSQL(Modules.SEARCH, 45, loMessage);
                    }
                    else if (eSearchType == CEnumerator.Search.SearchType.Comment)
                    {
                        loMessage = new List<string>();
                        loMessage.Add(sExpectedFields);
                        loMessage.Add(sBaseQueryColums);
                        loMessage.Add(sQueryJoin);
                        loMessage.Add(sWhereClause);

                        sQuery = CSQLManager.GetSQL(Modules.SEARCH, 77, loMessage);

                    }
                    #endregion
                }
                else if (eObjectType == CEnumerator.Search.SearchableObject.LINK)
                {
                    #region Object Link
                    // Cleared first because it is passed by reference; only an exception code
                    // aborts, so any other non-success code continues with whatever fragment came
                    // back.
                    sVisibilityQry = string.Empty;
                    if (loUtility.GetTransmittalAccessQuery((int)CEnumerator.Search.SearchableObject.LINK, ref sVisibilityQry) == CEnumerator.ReturnCode.RC_AN_EXCEPTION_OCCURED)
                    {
                        // Leaves with the exception code; the finally block still writes the END
                        // diagnosis.
                        return eReturnCode;
                    }
                    if (sVisibilityQry.Length > 0)
                    {
                        // A non-empty fragment gets a WHERE head that always holds; an empty one
                        // is passed to template 1 as an empty string.
                        sVisibilityQry = "WHERE 1=1 " + sVisibilityQry;
                    }
                    sQueryJoin = sQueryJoin.Replace("'", Tags.NCS_SINGLE_QUOTES);
                    sBaseQueryColums = sBaseQueryColums.Replace("'", Tags.NCS_SINGLE_QUOTES);

                    loMessage = new List<string>();
                    loMessage.Add(sExpectedFields);
                    loMessage.Add(sBaseQueryColums);
                    loMessage.Add(sQueryJoin);
                    loMessage.Add(sWhereClause);
                    loMessage.Add(sVisibilityQry);
                    sQuery = CSQLManager.GetSQL(Modules.SEARCH, 1, loMessage);
                    #endregion
                }
                else if (eObjectType == CEnumerator.Search.SearchableObject.USERDEFINED)
                {
                    #region Object Userdefined
                    sQueryJoin = sQueryJoin.Replace("'", Tags.NCS_SINGLE_QUOTES);
                    sBaseQueryColums = sBaseQueryColums.Replace("'", Tags.NCS_SINGLE_QUOTES);

                    loMessage = new List<string>();
                    loMessage.Add(sExpectedFields);
                    loMessage.Add(sBaseQueryColums);
                    loMessage.Add(sQueryJoin);
                    loMessage.Add(sWhereClause);

                    sQuery = CSQLManager.GetSQL(Modules.SEARCH, 52, loMessage);
                    #endregion
                }
                else if (eObjectType == CEnumerator.Search.SearchableObject.WBS_TASK)
                {
                    #region Object WBS Task
                    // The return code is not checked. The switch below maps 1 to template 357 and
                    // every other value, including the initial 0, to template 356.
                    loDBManager.GetFieldValue("CONFIG_WBS", "WBS_LEVEL_DISPLAY_STYLE", ref liWbsdisplaystyle, (DataSet)null);

                    loMessage = new List<string>();
                    // Both display templates are filled with the same "WD." prefix.
                    loMessage.Add("WD.");
                    switch (liWbsdisplaystyle)
                    {
                        case 0:
                            lSQLwbsdisplay = CSQLManager.GetSQL(CEnumerator.Modules.TASK, 356, loMessage);
                            break;
                        case 1:
                            lSQLwbsdisplay = CSQLManager.GetSQL(CEnumerator.Modules.TASK, 357, loMessage);
                            break;
                        default:
                            lSQLwbsdisplay = CSQLManager.GetSQL(CEnumerator.Modules.TASK, 356, loMessage);
                            break;
                    }
                    sQueryJoin = sQueryJoin.Replace("'", Tags.NCS_SINGLE_QUOTES);
                    sBaseQueryColums = sBaseQueryColums.Replace("'", Tags.NCS_SINGLE_QUOTES);

                    loMessage = null;
                    loMessage = new List<string>();
                    loMessage.Add(sExpectedFields);
                    loMessage.Add(sBaseQueryColums);
                    loMessage.Add(sQueryJoin);
                    loMessage.Add(sWhereClause);
                    // The display-style fragment is quote-converted like the join before it
                    // becomes the fifth value of template 53.
                    loMessage.Add(lSQLwbsdisplay.Replace("'", Tags.NCS_SINGLE_QUOTES));
                    sQuery = CSQLManager.GetSQL(Modules.SEARCH, 53, loMessage);
                    #endregion
                }
                else if (eObjectType == CEnumerator.Search.SearchableObject.MATERIAL)
                {
                    #region Object Material
                    sQueryJoin = sQueryJoin.Replace("'", Tags.NCS_SINGLE_QUOTES);
                    sBaseQueryColums = sBaseQueryColums.Replace("'", Tags.NCS_SINGLE_QUOTES);

                    loMessage = new List<string>();
                    loMessage.Add(sExpectedFields);
                    loMessage.Add(sBaseQueryColums);
                    loMessage.Add(sQueryJoin);
                    loMessage.Add(sWhereClause);

                    sQuery = CSQLManager.GetSQL(Modules.SEARCH, 58, loMessage);
                    #endregion
                }
                else if (eObjectType == CEnumerator.Search.SearchableObject.Wrench_Quality_Queries)
                {
                    #region Object Wrench_Quality_Queries
                    sQueryJoin = sQueryJoin.Replace("'", Tags.NCS_SINGLE_QUOTES);
                    sBaseQueryColums = sBaseQueryColums.Replace("'", Tags.NCS_SINGLE_QUOTES);

                    loMessage = new List<string>();
                    loMessage.Add(sExpectedFields);
                    loMessage.Add(sBaseQueryColums);
                    loMessage.Add(sQueryJoin);
                    loMessage.Add(sWhereClause);

                    sQuery = CSQLManager.GetSQL(Modules.SEARCH, 56, loMessage);
                    #endregion
                }
                else if (eObjectType == CEnumerator.Search.SearchableObject.Correspondence)
                {
                    #region Object Correspondence
                    sQueryJoin = sQueryJoin.Replace("'", Tags.NCS_SINGLE_QUOTES);
                    sBaseQueryColums = sBaseQueryColums.Replace("'", Tags.NCS_SINGLE_QUOTES);

                    loMessage = new List<string>();
                    loMessage.Add(sExpectedFields);
                    loMessage.Add(sBaseQueryColums);
                    loMessage.Add(sQueryJoin);
                    loMessage.Add(sWhereClause);
                    // Correspondence, like Discrepancy below, passes the login name as a fifth
                    // fill value.
                    loMessage.Add(moBaton.msLoginName);
                    sQuery = CSQLManager.GetSQL(Modules.SEARCH, 71, loMessage);
                    #endregion
                }
                else if (eObjectType == CEnumerator.Search.SearchableObject.DISCIPLINE)
                {
                    #region Object Discipline
                    sQueryJoin = sQueryJoin.Replace("'", Tags.NCS_SINGLE_QUOTES);
                    sBaseQueryColums = sBaseQueryColums.Replace("'", Tags.NCS_SINGLE_QUOTES);

                    loMessage = new List<string>();
                    loMessage.Add(sExpectedFields);
                    loMessage.Add(sBaseQueryColums);
                    loMessage.Add(sQueryJoin);
                    loMessage.Add(sWhereClause);

                    sQuery = CSQLManager.GetSQL(Modules.SEARCH, 98, loMessage);
                    #endregion
                }
                else if (eObjectType == CEnumerator.Search.SearchableObject.Distribution)
                {
                    #region Object Distribution
                    sQueryJoin = sQueryJoin.Replace("'", Tags.NCS_SINGLE_QUOTES);
                    sBaseQueryColums = sBaseQueryColums.Replace("'", Tags.NCS_SINGLE_QUOTES);

                    loMessage = new List<string>();
                    loMessage.Add(sExpectedFields);
                    loMessage.Add(sBaseQueryColums);
                    loMessage.Add(sQueryJoin);
                    loMessage.Add(sWhereClause);

                    sQuery = CSQLManager.GetSQL(Modules.SEARCH, 88, loMessage);
                    #endregion
                }
                else if (eObjectType == CEnumerator.Search.SearchableObject.Discrepancy)
                {
                    #region Object Discrepancy
                    sQueryJoin = sQueryJoin.Replace("'", Tags.NCS_SINGLE_QUOTES);
                    sBaseQueryColums = sBaseQueryColums.Replace("'", Tags.NCS_SINGLE_QUOTES);

                    loMessage = new List<string>();
                    loMessage.Add(sExpectedFields);
                    loMessage.Add(sBaseQueryColums);
                    loMessage.Add(sQueryJoin);
                    loMessage.Add(sWhereClause);
                    loMessage.Add(moBaton.msLoginName);

                    sQuery = CSQLManager.GetSQL(Modules.SEARCH, 104, loMessage);
                    #endregion
                }
                else if (eObjectType == CEnumerator.Search.SearchableObject.ALL_ITEMS)
                {
                    #region Object All Items
                    // Template 65 takes only fields and where clause. The count query is built
                    // here from the same template, with grouped count columns and " GROUP BY
                    // OBJECT_TYPE,OBJECT_SUB_TYPE" appended to the where clause, because the
                    // generic count step below skips ALL_ITEMS.
                    loMessage = new List<string>();
                    loMessage.Add(sExpectedFields);
                    loMessage.Add(sWhereClause);

                    sQuery = CSQLManager.GetSQL(Modules.SEARCH, 65, loMessage);

                    loMessage = new List<string>();
                    loMessage.Add("COUNT(1) OBJECT_COUNT,OBJECT_TYPE,OBJECT_SUB_TYPE");
                    loMessage.Add(sWhereClause + " GROUP BY OBJECT_TYPE,OBJECT_SUB_TYPE");

                    sCountQuery = CSQLManager.GetSQL(Modules.SEARCH, 65, loMessage);
                    #endregion
                }
                else if (eObjectType == CEnumerator.Search.SearchableObject.Info_Notice)
                {
                    #region Object Info_Notice
                    // Only Comment searches build a query for this object; any other search type
                    // leaves sQuery as the caller passed it. The same holds for E_Infotransmittal
                    // below.
                    if (eSearchType == CEnumerator.Search.SearchType.Comment)
                    {
                        loMessage = new List<string>();
                        loMessage.Add(sExpectedFields);
                        loMessage.Add(sBaseQueryColums);
                        loMessage.Add(sQueryJoin);
                        loMessage.Add(sWhereClause);

                        sQuery = CSQLManager.GetSQL(Modules.SEARCH, 110, loMessage);
                    }
                    #endregion
                }
                else if (eObjectType == CEnumerator.Search.SearchableObject.E_Infotransmittal)
                {
                    #region Object E_Infotransmittal
                    if (eSearchType == CEnumerator.Search.SearchType.Comment)
                    {
                        loMessage = new List<string>();
                        loMessage.Add(sExpectedFields);
                        loMessage.Add(sBaseQueryColums);
                        loMessage.Add(sQueryJoin);
                        loMessage.Add(sWhereClause);

                        sQuery = CSQLManager.GetSQL(Modules.SEARCH, 112, loMessage);
                    }
                    #endregion
                }
                else if (eObjectType == CEnumerator.Search.SearchableObject.Registers)
                {
                    #region Object Registers
                    // Registers maps Advanced to template 115 and Comment to template 113; neither
                    // branch applies quote conversion.
                    if (eSearchType == CEnumerator.Search.SearchType.Advanced)
                    {
                        loMessage = new List<string>();
                        loMessage.Add(sExpectedFields);
                        loMessage.Add(sBaseQueryColums);
                        loMessage.Add(sQueryJoin);
                        loMessage.Add(sWhereClause);

                        sQuery = CSQLManager.GetSQL(Modules.SEARCH, 115, loMessage);
                    }
                    else if (eSearchType == CEnumerator.Search.SearchType.Comment)
                    {
                        loMessage = new List<string>();
                        loMessage.Add(sExpectedFields);
                        loMessage.Add(sBaseQueryColums);
                        loMessage.Add(sQueryJoin);
                        loMessage.Add(sWhereClause);

                        sQuery = CSQLManager.GetSQL(Modules.SEARCH, 113, loMessage);
                    }
                    #endregion
                }

                // Apply project security for the default search
                if (eObjectType != CEnumerator.Search.SearchableObject.DISCIPLINE &&
                    eObjectType != CEnumerator.Search.SearchableObject.USERDEFINED &&
                    eObjectType != CEnumerator.Search.SearchableObject.Distribution &&
                    eObjectType != CEnumerator.Search.SearchableObject.Discrepancy &&
                    eObjectType != CEnumerator.Search.SearchableObject.ALL_ITEMS &&
                    eObjectType != CEnumerator.Search.SearchableObject.Correspondence &&
                    eObjectType != CEnumerator.Search.SearchableObject.Wrench_Quality_Queries &&
                    eObjectType != CEnumerator.Search.SearchableObject.Info_Notice &&
                    eObjectType != CEnumerator.Search.SearchableObject.E_Infotransmittal &&
                    eSearchType == CEnumerator.Search.SearchType.KeywordSearchWithDocType)
                {
                    #region Eobject OTHERS
                    // Of the objects handled above, only DOCUMENT, COMMENT, LINK, WBS_TASK,
                    // MATERIAL and Registers can reach this block, and only for
                    // KeywordSearchWithDocType searches.
                    loMessage = new List<string>();
                    TempLoMessage = new List<string>();

                    loMessage.Add(moBaton.msLoginName);
                    // Administration template 2, filled with the login name, is narrowed to the
                    // project-security flag and the project-independent-documents flag.
                    TempLoMessage.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.ADMINISTRATION, 2, loMessage), AttributeName.ENABLE_PROJ_SECURITY + ",SHOW_PROJ_INDEPENDENT_DOCS"));

                    // A new CDBManager replaces the one created at entry before the settings are
                    // read.
                    loDBManager = new CDBManager(ref moBaton);

                    loDs = new DataSet();
                    loDs = loDBManager.GetData(TempLoMessage, false);

                    // Security wrapping needs a first row whose flag text is exactly "1"; a null
                    // result, no tables or no rows leave sQuery as built.
                    if (loDs != null && loDs.Tables.Count > 0 && loDs.Tables[0].Rows.Count > 0 && loDs.Tables[0].Rows[0][AttributeName.ENABLE_PROJ_SECURITY].ToString().Equals("1"))
                    {
                        // Apply project security on the search
                        TempLoMessage1 = null;
                        TempLoMessage1 = new List<string>();

                        // The whole query, quote-converted, is the first fill value, so the
                        // security template receives it as an inner query together with the login
                        // name.
                        TempLoMessage1.Add(sQuery.Replace("'", Tags.NCS_SINGLE_QUOTES));
                        TempLoMessage1.Add(moBaton.msLoginName);
                        if (eObjectType == CEnumerator.Search.SearchableObject.DOCUMENT)
                        {
                            // Documents use template 46 when project-independent documents are
                            // shown ("1") and template 45 otherwise; links use 400, and the
                            // remaining objects use 109.
                            if (loDs.Tables[0].Rows[0]["SHOW_PROJ_INDEPENDENT_DOCS"].ToString().Equals("1"))
                            {
                                sQuery = CSQLManager.GetSQL(CEnumerator.Modules.QUERYBUILDER, 46, TempLoMessage1);
                            }
                            else
                            {
                                sQuery = CSQLManager.GetSQL(CEnumerator.Modules.QUERYBUILDER, 45, TempLoMessage1);
                            }
                        }
                        else if (eObjectType == CEnumerator.Search.SearchableObject.LINK)
                        {
                            sQuery = CSQLManager.GetSQL(CEnumerator.Modules.QUERYBUILDER, 400, TempLoMessage1);
                        }
                        else
                        {
                            sQuery = CSQLManager.GetSQL(CEnumerator.Modules.QUERYBUILDER, 109, TempLoMessage1);
                        }
                    }
                    #endregion
                }
                // Form the count query from the main query
                if (eObjectType != CEnumerator.Search.SearchableObject.ALL_ITEMS)
                {
                    // The count query is derived from sQuery after any security wrapping but
                    // before paging, with its field list replaced by COUNT(1) OBJECT_COUNT.
                    sCountQuery = CSQLManager.MakeDistinct(sQuery, 0);
                    sCountQuery = CSQLManager.FilterFields(sCountQuery, "COUNT(1) OBJECT_COUNT");
                }
                // The distinct, field-filtered query becomes derived table ROW_NUM and is numbered
                // with ROW_NUMBER ordered by sOrderByClause before MakePageWise applies iRowCount
                // and iPageNumber. ROW_NUMBER needs a non-empty ORDER BY, so sOrderByClause must
                // be a valid sort expression.
                sQuery = CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderByClause + ") AS ROWNUM,* FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sQuery), 0) + ") ROW_NUM", iRowCount, iPageNumber);
                eReturnCode = CEnumerator.ReturnCode.RC_SUCCESS;
            }
            catch (Exception loEx)
            {
                loMessage = new List<string>();
                loMessage.Add(loEx.Message);
                // The exception text is reported through SEARCH message 1; sQuery and sCountQuery
                // may already hold partly built values when this runs.
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.SEARCH, 1, loMessage), "", -1, -1, "", -1, null, CEnumerator.MessageType.Error, -1, CEnumerator.ReturnCode.RC_AN_EXCEPTION_OCCURED);
            }
            finally
            {
                // Runs on every exit, including the early return in the link branch, so BEGIN and
                // END diagnoses stay paired.
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                loDiag = null;
                loDBManager = null;
                loMessage = null;
                loMessage = null;
                TempLoMessage = null;
                TempLoMessage1 = null;
                loDs = null;
            }
            return eReturnCode;
        }
        #endregion MakeQueryCreation

        #region ContentSearch

        /// <summary>
        ///  This method is used to search the indexed text content of the documents
        /// </summary>
        /// <param name="oDsInput">The search value</param>
        /// <param name="iRowCount">The maximum number of hits</param>
        /// <param name="sFileids">The file filter built from the hits</param>
        /// <returns>The return code</returns>
        private CEnumerator.ReturnCode ContentSearch(DataSet oDsInput, int iRowCount, ref string sFileids)
        {
            // Failure is the default; only the final step after the hit loop sets success.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.RC_AN_EXCEPTION_OCCURED;
            WrenchSatelliteFileServer.FileManager loServerToServerObject = null;
            CDiagnostics loDiag = new CDiagnostics(ref moBaton);
            CFileManager loFileManager = null;
            IWebProxy oWebProxy = null;
            NetworkCredential oNetworkCredential = null;
            CTools loTools = null;
            List<string> oMessage = null;
            List<string> oFunIfMessage = null;
            List<string> oMessage1 = null;
            List<string> loMessage2 = null;
            string[] loMessage = null;
            DataSet loValidFiles = null;
            DataSet loserversearch = null;
            string lsPhysicalPath = string.Empty;
            string lsfilename = string.Empty;
            string lsfileidstring = string.Empty;
            string lswhereclause = string.Empty;
            // Cleared at entry, so every early return hands back an empty filter.
            sFileids = string.Empty;
            string[] iItemIds = new string[1];
            int startindex = -1;
            int lastindex = -1;
            int value = 0;
            int iFileid = 0;
            bool blwebcon = false;
            string liapppath = string.Empty;
            string libaseurl = string.Empty;
            string liindexpath = string.Empty;

            try
            {
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BEGIN);

                // Missing input adds DOCUMENTSEARCH message 2 and ends with the exception code
                // without searching.
                if (oDsInput == null || oDsInput.Tables.Count == 0 || oDsInput.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DOCUMENTSEARCH, 2));
                }
                else
                {
                    CDBManager loDBManager = new CDBManager(ref moBaton);
                    loTools = new CTools(ref moBaton);
                    loFileManager = new CFileManager(ref moBaton);
                    DataSet loContentSearch = new DataSet();
                    DataSet loItemIdResult = null;

                    // Only the VALUE column of the first input row is used as the search text.
                    string _lsSearchValue = oDsInput.Tables[0].Rows[0]["VALUE"].ToString();

                    oFunIfMessage = new List<string>();
                    oFunIfMessage.Add(moBaton.iServerId.ToString());

                    oMessage1 = new List<string>();
                    // Administration template 15, filled with the current server id, is narrowed
                    // to the five server settings read below.
                    oMessage1.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.ADMINISTRATION, 15, oFunIfMessage), "SERVER_TYPE,SERVER_VAULT_PATH,CONTENT_SEARCH_MODE,DT_SEARCH_APP_PATH,DT_SEARCH_INDEX_REPOSITORY"));

                    loserversearch = new DataSet();
                    loserversearch = loDBManager.GetData(oMessage1);

                    // No server row ends the method with the exception code and adds no message.
                    if (loserversearch == null || loserversearch.Tables.Count == 0 || loserversearch.Tables[0].Rows.Count == 0)
                        return eReturnCode;

                    // TryParse leaves 0 on unparsable text, so a blank SERVER_TYPE takes the
                    // remote branch. iFileid first holds the search mode: 0 calls DesktopSearch, 1
                    // calls DtSearch, and any other mode runs no search and ends in success with
                    // an empty filter.
                    int.TryParse(loserversearch.Tables[0].Rows[0]["SERVER_TYPE"].ToString(), out value);
                    lsPhysicalPath = loserversearch.Tables[0].Rows[0]["SERVER_VAULT_PATH"].ToString();
                    int.TryParse(loserversearch.Tables[0].Rows[0]["CONTENT_SEARCH_MODE"].ToString(), out iFileid);
                    liapppath = loserversearch.Tables[0].Rows[0]["DT_SEARCH_APP_PATH"].ToString();
                    liindexpath = loserversearch.Tables[0].Rows[0]["DT_SEARCH_INDEX_REPOSITORY"].ToString();

                    // SERVER_TYPE 1 runs the search in-process through CFileManager with the vault
                    // path or the search application and index paths.
                    if (value == 1)
                    {
                        loMessage2 = new List<string>();

                        if (iFileid == 0)
                        {
                            if (loFileManager.DesktopSearch(_lsSearchValue, iRowCount, lsPhysicalPath, ref loItemIdResult, ref loMessage2) != (int)CEnumerator.ReturnCode.RC_SUCCESS)
                            {
                                // Only the first message returned by the search is reported before
                                // leaving with the exception code.
                                moBaton.Messages.Add(loMessage2[0]);
                                return eReturnCode;
                            }
                        }
                        else if (iFileid == 1)
                        {
                            if (loFileManager.DtSearch(_lsSearchValue, iRowCount, liapppath, liindexpath, ref loItemIdResult, ref loMessage2) != (int)CEnumerator.ReturnCode.RC_SUCCESS)
                            {
                                moBaton.Messages.Add(loMessage2[0]);
                                return eReturnCode;
                            }
                        }

                    }

                    else
                    {
                        // The file service address is derived from the server-to-server URL; for
                        // example a URL ending in WrenchENTService.asmx is rewritten, ignoring
                        // case, to end in FileManager.asmx.
                        libaseurl = loTools.GetServerToServerURL(moBaton.iServerId);

                        blwebcon = false;
                        try
                        {
                            loServerToServerObject = new WrenchSatelliteFileServer.FileManager();
                            // A timeout of -1 on the web service client means the call never times
                            // out.
                            loServerToServerObject.Timeout = -1;
                            loServerToServerObject.Url = Regex.Replace(libaseurl, "WrenchENTService.asmx", "FileManager.asmx", RegexOptions.IgnoreCase);


                            // Use the proxy details from the configuration when available
                            try
                            {
                                // A proxy is set only when a proxy server is configured, and proxy
                                // credentials only when both user name and password are non-blank.
                                // An exception while reading these details is caught here, and
                                // setup continues without a proxy.
                                CConfigurator loConfigurator = new CConfigurator(ref moBaton);
                                string lsProxyServer = string.Empty;
                                string lsUserName = string.Empty;
                                string lsPassword = string.Empty;
                                loConfigurator.GetProxyDetails(ref lsProxyServer, ref lsUserName, ref lsPassword);
                                if (lsProxyServer.Trim().Length > 0)
                                {
                                    oWebProxy = new WebProxy(lsProxyServer, true);
                                    if (lsUserName.Trim().Length > 0 && lsPassword.Trim().Length > 0)
                                    {
                                        oNetworkCredential = new NetworkCredential(lsUserName, lsPassword);
                                        oWebProxy.Credentials = oNetworkCredential;
                                    }
                                    loServerToServerObject.Proxy = oWebProxy;
                                }
                            }
                            catch { }

                            // Reset so the proxy credential is not mistaken for the server
                            // credential; server credentials are applied only when the lookup
                            // succeeds and returns a non-null value.
                            oNetworkCredential = null;
                            if (loTools.GetServerCredentials(moBaton.iServerId, ref oNetworkCredential) == CEnumerator.ReturnCode.RC_SUCCESS)
                            {
                                if (oNetworkCredential != null)
                                {
                                    loServerToServerObject.Credentials = oNetworkCredential;
                                }
                            }
                            // The service is initialised with the session token; blwebcon becomes
                            // true only if the whole setup finishes without an exception.
                            loServerToServerObject.InitializeService(moBaton.msToken, ref iItemIds);
                            blwebcon = true;
                        }
                        catch (Exception poServiceEx)
                        {
                            oMessage = new List<string>();
                            oMessage.Add(poServiceEx.Message);
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DOCUMENTSEARCH, 1, oMessage), "", -1, -1, "", -1, null, CEnumerator.MessageType.Error, -1, CEnumerator.ReturnCode.RC_AN_EXCEPTION_OCCURED);
                        }

                        // Report back if the service could not be initialised
                        if (!blwebcon)
                        {
                            // An exception during setup has already been reported as
                            // DOCUMENTSEARCH message 1, so the method only returns the failure
                            // code here.
                            return eReturnCode;
                        }

                        if (iFileid == 0)
                        {
                            // The token is passed by reference, so the remote call can replace
                            // moBaton.msToken.
                            if (loServerToServerObject.DesktopSearch(ref moBaton.msToken, _lsSearchValue, iRowCount, lsPhysicalPath, ref loItemIdResult, ref loMessage) != (int)CEnumerator.ReturnCode.RC_SUCCESS)
                            {

                                moBaton.Messages.Add(loMessage[0]);
                                return eReturnCode;
                            }
                        }
                        else if (iFileid == 1)
                        {
                            if (loServerToServerObject.DtSearch(ref moBaton.msToken, _lsSearchValue, iRowCount, liapppath, liindexpath, ref loItemIdResult, ref loMessage) != (int)CEnumerator.ReturnCode.RC_SUCCESS)
                            {
                                moBaton.Messages.Add(loMessage[0]);
                                return eReturnCode;
                            }
                        }

                    }

                    // File ids come from hit file names. Traced: a hit "125_report.pdf" gives
                    // prefix "125" and the filter " DFILE_ID= 125 OR DIAFILE_ID =125 OR
                    // CORRES_DISC_OPTION_FILE_ID = 125 ". A second hit "300_x.pdf" then appends "
                    // OR  DFILE_ID=300 OR DIAFILE_ID =300 OR CORRES_DISC_OPTION_FILE_ID = 300 ".
                    if (loItemIdResult != null && loItemIdResult.Tables.Count > 0 && loItemIdResult.Tables[0].Rows.Count > 0)
                    {
                        for (int loCount = 0; loCount < loItemIdResult.Tables[0].Rows.Count; loCount++)
                        {
                            try
                            {
                                lsfilename = Path.GetFileName(loItemIdResult.Tables[0].Rows[loCount]["ITEM_PATH"].ToString());
                                // A name with no underscore, or one that starts with an
                                // underscore, gives an index of -1 or 0 and is skipped.
                                startindex = lsfilename.IndexOf("_", 0);
                                if (startindex > 0)
                                {
                                    lsfileidstring = lsfilename.Substring(0, startindex);
                                    // iFileid is reused here; a non-numeric or zero prefix parses
                                    // to 0 and the hit adds nothing.
                                    int.TryParse(lsfileidstring, out iFileid);
                                    if (iFileid > 0)
                                    {
                                        lswhereclause = " OR DIAFILE_ID =" + lsfileidstring + " OR CORRES_DISC_OPTION_FILE_ID = " + lsfileidstring;
                                        if (lsfileidstring.Length > 0)
                                        {
                                            // The first id starts the filter without a leading OR,
                                            // and each later id is joined with OR.
                                            if (sFileids.Length == 0)
                                                sFileids = " DFILE_ID= " + lsfileidstring + lswhereclause + " ";
                                            else
                                                sFileids = sFileids + " OR  DFILE_ID=" + lsfileidstring + lswhereclause + " ";
                                        }
                                    }
                                }
                                // Cleared before the next row; any exception for a row is caught
                                // by the inner handler and only that hit is skipped.
                                lsfileidstring = string.Empty;
                            }
                            catch { }
                        }
                    }
                    // Success is returned even when there were no hits, in which case sFileids
                    // stays empty.
                    eReturnCode = CEnumerator.ReturnCode.RC_SUCCESS;

                }
            }

            catch (Exception poEx)
            {
                oMessage = new List<string>();
                oMessage.Add(poEx.Message);
                // Unexpected failures are reported as DOCUMENTSEARCH message 1 with the exception
                // text, and the method keeps the exception return code.
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DOCUMENTSEARCH, 1, oMessage), "", -1, -1, "", -1, null, CEnumerator.MessageType.Error, -1, CEnumerator.ReturnCode.RC_AN_EXCEPTION_OCCURED);
            }
            finally
            {
                // Runs on every exit, including the early returns inside the try block, so the END
                // diagnosis always follows BEGIN.
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oMessage = null;
                loDiag = null;
                loValidFiles = null;
                loServerToServerObject = null;
                loMessage = null;
                iItemIds = null;
                loTools = null;
                loserversearch = null;
                loFileManager = null;
                oWebProxy = null;
                oNetworkCredential = null;
            }
            return eReturnCode;
        }
        #endregion ContentSearch
    }
}
