/*
 * Builds and runs the queries behind an object explorer view for one record key, and returns the
 * rows, plus an optional total count, in a DataSet the caller supplies. It first looks up the
 * record's object type and category. It then reads system, user and discipline settings in one
 * batched call and uses the object type to pick SQL templates from CSQLManager. Depending on those
 * settings, the templates are wrapped in project-security queries, narrowed by document origin,
 * trimmed to a field list, made distinct, ordered and optionally paged before one final batched
 * fetch. Errors reach the caller through moBaton.Messages and a kFailure return code, not through
 * exceptions.
 */
using System;
using Wrench_Shared;
using Wrench_SQLBank;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CUtility
    {
        /// <summary>
        /// iGenoKey must be zero or more. sFilterCondition is raw SQL appended after each query.
        /// sFieldList is a comma-separated column list, or empty for all columns. iShowCount of
        /// exactly 1 adds a count table. oDsExplorer is assigned only by the final fetch, so every
        /// earlier return leaves the caller's DataSet untouched.
        /// </summary>
        public CEnumerator.ReturnCode GetObjectExplorerDetails(int iGenoKey, string sFilterCondition, int iRowCount, int iPageNumber, string sFieldList,  ref DataSet oDsExplorer, int iShowCount = 0, bool bAllowDirtyReads = false)
        {
            // The diagnostics object is given the Checking trigger at the start and the Completed
            // trigger in the finally block, so both run on every exit path, early returns
            // included.
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);

            // Starts as kFailure, so each early return and each caught exception reports failure
            // unless a later step has already set kSuccess.
            CEnumerator.ReturnCode ret = CEnumerator.ReturnCode.kFailure;

            Wrench_Utilities.CDBManager oDbMgr = null;
            // oDS keeps the object lookup result beyond the first check, because the kSCNR case
            // reads OBJECT_CATEGORY from it again inside the switch.
            DataSet oDS = null, oDsConfig = null, oDsSecurity = null, oDsEframe = null;
            // oListQueries is used twice: first for the settings batch, then, after a Clear, for
            // the explorer batch. In each batch the order of Add calls sets the index of each
            // result table.
            List<string> colParameterValuesCME = null, oListSys = null, oListQueries = null;


            string sSQLQuery = string.Empty, sCHAR_LIST = string.Empty, sCountQuery = string.Empty, sLevel = string.Empty;
            string[] columnNames = null;

            string sOriginCondition = string.Empty, sOriginCode = string.Empty;

            // These settings keep -1 when their source row is missing. The security and origin
            // branches below compare them against CEnumerator.LOV values.
            int iEnableProjectSecurity = -1, iShowProjectWiseIndependentDocuments = -1, iObject = -1, iCustomDisplnVerDescription = -1;
            int geno_corres = 0, corr_source = -1, iEnableOriginWiseDocAccess = -1;
            int originCode = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.kDiagnosisChecking);

                oDbMgr = new Wrench_Utilities.CDBManager(ref moBaton);

                // The parameter is overwritten here, so the final explorer fetch always receives
                // true whatever the caller passed. The settings lookups pass false explicitly.
                bAllowDirtyReads = true;

                #region Checking both from Object Detail and and Object Bank
                // A negative key is rejected with a message before any database work. Zero is
                // accepted.
                if (iGenoKey < 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.kMessageBank, 2), String.Empty, -1, -1);
                    return ret;
                }
                #endregion

                colParameterValuesCME = new List<string>();
                colParameterValuesCME.Add(iGenoKey.ToString());
                // Editor template 3 is filled with the key, and FilterFields narrows its select
                // list to the two columns read below.
                sSQLQuery = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.kEditor, 3, colParameterValuesCME), "OBJECT, OBJECT_CATEGORY");

                // When the template text is empty, the lookup is skipped and iObject stays -1.
                if (sSQLQuery.Length > 0)
                {
                    oDS = new DataSet();
                    oDS = oDbMgr.GetData(sSQLQuery, false);

                    // No row for the key means the record is unknown, so the call fails with a
                    // message.
                    if (oDS == null || oDS.Tables.Count == 0 || oDS.Tables[0].Rows.Count == 0)
                    {
                        moBaton.Messages.Add((CMsgManager.GetMessage(CEnumerator.Modules.kEditor, 3)), String.Empty, -1, -1);
                        return ret;
                    }

                    // Int32.TryParse sets iObject to 0 when the column text is not numeric.
                    Int32.TryParse(oDS.Tables[0].Rows[0]["OBJECT"].ToString(), out iObject);
                }

                // A failed read throws NucleusException. The catch block at the end turns it into
                // message 1 carrying the exception text, and the method returns kFailure.
                if(oDbMgr.GetFieldValue<int>("SYS_CONFIG", "DISP_CUST_LOV_DESC", ref iCustomDisplnVerDescription) == CEnumerator.ReturnCode.kFailure)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.kBase, 255));
                }

                colParameterValuesCME = new List<string>();
                oListQueries = new List<string>();

                // For object code 6 the kSCNR code is passed to template 19 in its place. Every
                // other object passes its own code.
                if (iObject == 6)
                {
                    colParameterValuesCME.Add(((int)CEnumerator.Object.kSCNR).ToString());
                }
                else
                    colParameterValuesCME.Add(iObject.ToString());
                   

                // This query comes first, so its result is table 0 of oDsConfig and supplies
                // CHAR_LIST.
                oListQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.kMessageBank, 19, colParameterValuesCME));

                
                // GetSQL has already returned its text, so the parameter list can be cleared and
                // refilled with the login name for the user settings query, which becomes table 1.
                colParameterValuesCME.Clear();
                colParameterValuesCME.Add(moBaton.msLoginName);
                oListQueries.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.kBase, 2, colParameterValuesCME), "ENABLE_PROJ_SECURITY, SHOW_PROJ_INDEPENDENT_DOCS"));

                // Only documents add the discipline level query. Tables[2] therefore exists only
                // for kDOC, and every other object leaves sLevel empty.
                if (iObject == (int)CEnumerator.Object.kDOC)
                {
                    #region Object Wise Disclipline
                    colParameterValuesCME = new List<string>();
                    colParameterValuesCME.Add("GD");
                    colParameterValuesCME.Add(((int)CEnumerator.Object.kDOC).ToString());
                    oListQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.kEditor, 1, colParameterValuesCME));

                    #endregion
                }

                if (oListQueries.Count > 0)
                {
                    oDsConfig = new DataSet();
                    // All settings come back in one round trip. Each table is then checked on its
                    // own, so a missing row simply leaves that value at its default.
                    oDsConfig = oDbMgr.GetData(oListQueries, false);

                    if (oDsConfig != null && oDsConfig.Tables.Count > 0 && oDsConfig.Tables[0].Rows.Count > 0)
                    {
                        // Only the first row's CHAR_LIST is used.
                        sCHAR_LIST = oDsConfig.Tables[0].Rows[0]["CHAR_LIST"].ToString();

                        if (sCHAR_LIST.Length > 0)
                        {
                            // Single quotes are replaced by a marker token, and a leading comma is
                            // added so the text continues a list when substituted. For example,
                            // "A.X,'Y'" becomes
                            // ",A.X,*_NCS_SINGLE_QUOTES_*Y*_NCS_SINGLE_QUOTES_*". An empty list
                            // stays empty and adds nothing.
                            sCHAR_LIST = sCHAR_LIST.Replace("'", "*_NCS_SINGLE_QUOTES_*");
                            sCHAR_LIST = "," + sCHAR_LIST;
                        }
                    }

                    if (oDsConfig != null && oDsConfig.Tables.Count > 1 && oDsConfig.Tables[1].Rows.Count > 0)
                    {
                        Int32.TryParse(oDsConfig.Tables[1].Rows[0]["ENABLE_PROJ_SECURITY"].ToString(), out iEnableProjectSecurity);
                        Int32.TryParse(oDsConfig.Tables[1].Rows[0]["SHOW_PROJ_INDEPENDENT_DOCS"].ToString(), out iShowProjectWiseIndependentDocuments);
                    }

                    if (oDsConfig != null && oDsConfig.Tables.Count > 2 && oDsConfig.Tables[2].Rows.Count > 0)
                    {
                        sLevel = oDsConfig.Tables[2].Rows[0]["LEVEL"].ToString();
                    }
                }
            
                #region For Deeper Levels
                // Every object type except kTKL gets a WHERE prefix. For kTKL the caller's text is
                // appended exactly as given, so it must carry its own connector.
                if (iObject != (int)CEnumerator.Object.kTKL && sFilterCondition.Length > 0)
                {
                    sFilterCondition = " WHERE " + sFilterCondition;
                }

                // In SQL Server LIKE patterns "[[]" matches a literal bracket, so "NAME LIKE
                // 'A[B%'" becomes "NAME LIKE 'A[[]B%'". The second Replace turns the result for
                // "[1]", which is "[[]1]", back into "[1]", so that one token survives unescaped.
                if (sFilterCondition.Length > 0)
                {
                    sFilterCondition = sFilterCondition.Replace("[", "[[]");
                    sFilterCondition = sFilterCondition.Replace("[[]1]", "[1]");
                }
                #endregion

                // From here on, the batch holds the explorer rows as table 0 and, when iShowCount
                // is 1, the total count as table 1.
                oListQueries.Clear();
                // The split uses the caller's list before any columns are appended and does not
                // trim entries. Checks against columnNames therefore match whole entries exactly
                // as given.
                columnNames = sFieldList.Split(',');

                // Each case builds a row query and a count query from its own templates. Cases
                // differ in whether they apply project security, paging and origin rules.
                switch (iObject)
                {
                    //fetch all records in Document Bank
                    case (int)CEnumerator.Object.kDOC:

                        colParameterValuesCME = new List<string>();
                        
                        // geno_corres and corr_source both have to read as 1 from template 86 to
                        // take the referenced-document path. With no row they stay 0 and -1.
                        geno_corres = 0;

                        #region check is any docs are referenced
                        colParameterValuesCME.Add(iGenoKey.ToString());
                        sSQLQuery = CSQLManager.GetSQL(CEnumerator.Modules.kDocument, 86, colParameterValuesCME);
                        oDsEframe = new DataSet();

                        if (sSQLQuery.Length > 0)
                        {
                            oDsEframe = oDbMgr.GetData(sSQLQuery, false);
                            if (oDsEframe != null && oDsEframe.Tables.Count > 0 && oDsEframe.Tables[0].Rows.Count > 0)
                            {
                                Int32.TryParse(oDsEframe.Tables[0].Rows[0]["GENO_CORRES"].ToString(), out geno_corres);
                                Int32.TryParse(oDsEframe.Tables[0].Rows[0]["CORR_SOURCE"].ToString(), out corr_source);
                            }
                        }
                        #endregion

                        #region Document Origin Filtering

                        // Anything other than kSuccess from the settings read, not only kFailure,
                        // stops the call with message 401.
                        if (oDbMgr.GetFieldValue<int>("CONFIG_DOC", "RESTRICT_ORIGIN_WISE_DOC_ACCESS", ref iEnableOriginWiseDocAccess) != CEnumerator.ReturnCode.kSuccess)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.kBase, 401, oListSys), String.Empty, -1, -1);
                            return ret;
                        }

                        // Only an explicit LOV.kYes turns on origin filtering. Otherwise
                        // sOriginCondition stays empty and adds no restriction.
                        if (iEnableOriginWiseDocAccess == (int)CEnumerator.LOV.kYes)
                        {
                            colParameterValuesCME = new List<string>();
                            colParameterValuesCME.Add(moBaton.msLoginName);
                            oDsSecurity = new DataSet();
                            // Reuses the user settings template from the settings batch, narrowed
                            // to the user's discipline and origin. A missing row ends the call
                            // with message 237.
                            oDsSecurity = oDbMgr.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.kBase, 2, colParameterValuesCME), "DISPLN_CODE,ORIGIN_CODE"), false);
                            if (oDsSecurity == null || oDsSecurity.Tables.Count <= 0 || oDsSecurity.Tables[0].Rows.Count <= 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.kBase, 237), String.Empty, -1, -1);
                                return ret;
                            }

                            // The code is trimmed and matched against single uppercase letters.
                            // Any other value, including lowercase, leaves originCode at -1.
                            sOriginCode = oDsSecurity.Tables[0].Rows[0]["ORIGIN_CODE"].ToString().Trim();

                            switch(sOriginCode)
                            {
                                case "I":
                                    originCode = (int)CEnumerator.DocumentOrigin.kInput;
                                    break;

                                case "V":
                                    originCode = (int)CEnumerator.DocumentOrigin.kVendor;
                                    break;

                                case "C":
                                    originCode = (int)CEnumerator.DocumentOrigin.kClient;
                                    break;

                                case "O":
                                    originCode = (int)CEnumerator.DocumentOrigin.KOwner;
                                    break;
                            }

                            // The kInput origin builds no condition. Every other value, including
                            // -1, gets a DocRev 72 condition built from the user's discipline code
                            // and the numeric origin.
                            if(originCode != (int)CEnumerator.DocumentOrigin.kInput)
                            {
                                colParameterValuesCME = new List<string>();
                                colParameterValuesCME.Add(oDsSecurity.Tables[0].Rows[0]["DISPLN_CODE"].ToString());
                                colParameterValuesCME.Add(originCode.ToString());

                                sOriginCondition = CSQLManager.GetSQL(CEnumerator.Modules.kDocRev, 72, colParameterValuesCME);
                            }
                        }
                        #endregion

                        // On the referenced path, template 85 filters by login name, and neither
                        // sLevel nor the origin condition is applied. The count template 8 gets an
                        // empty second parameter.
                        if (geno_corres == 1 && corr_source == 1)
                        {
                            #region Check if Document is Referenced
                            colParameterValuesCME = new List<string>();
                            colParameterValuesCME.Add(sCHAR_LIST.ToString());
                            colParameterValuesCME.Add(iGenoKey.ToString());
                            colParameterValuesCME.Add(moBaton.msLoginName);
                            sSQLQuery = CSQLManager.GetSQL(CEnumerator.Modules.kDocument, 85, colParameterValuesCME);

                            colParameterValuesCME = new List<string>();
                            colParameterValuesCME.Add(iGenoKey.ToString());
                            colParameterValuesCME.Add(string.Empty);
                            sCountQuery = CSQLManager.GetSQL(CEnumerator.Modules.kDocument, 8, colParameterValuesCME);
                            #endregion
                        }
                        else
                        {
                            #region Fetch Document Against each level code
                            colParameterValuesCME = new List<string>();
                            colParameterValuesCME.Add(sCHAR_LIST.ToString());
                            colParameterValuesCME.Add(iGenoKey.ToString());
                            colParameterValuesCME.Add(sLevel);
                            // The origin condition is embedded inside another template, so its
                            // quotes are masked the same way as CHAR_LIST.
                            colParameterValuesCME.Add(sOriginCondition.Replace("'", "*_NCS_SINGLE_QUOTES_*"));

                            sSQLQuery = CSQLManager.GetSQL(CEnumerator.Modules.kDocument, 7, colParameterValuesCME);

                            // Trace of the removals: the list starts as [charList, key, level,
                            // origin]. RemoveAt(0) leaves [key, level, origin], and RemoveAt(1)
                            // then drops level, leaving [key, origin]. Count template 8 therefore
                            // gets the origin condition where the other branch passes an empty
                            // string.
                            colParameterValuesCME.RemoveAt(0);
                            colParameterValuesCME.RemoveAt(1);
                            sCountQuery = CSQLManager.GetSQL(CEnumerator.Modules.kDocument, 8, colParameterValuesCME);
                            #endregion
                        }

                        // With project security on, the masked row query and count query each
                        // become the first parameter of a wrapper template, with the login name
                        // second. If the independent-documents flag is neither kYes nor kNo, both
                        // queries stay unwrapped.
                        if (iEnableProjectSecurity == (int)CEnumerator.LOV.kYes)
                        {
                            #region Project Security Is enabled
                            colParameterValuesCME = new List<string>();
                            oListSys = null;
                            oListSys = new List<string>();

                            colParameterValuesCME.Add(sSQLQuery.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                            colParameterValuesCME.Add(moBaton.msLoginName);

                            oListSys.Add(sCountQuery.Replace("'", "*_NCS_SINGLE_QUOTES_*")); 
                            oListSys.Add(moBaton.msLoginName);

                            if (iShowProjectWiseIndependentDocuments == (int)CEnumerator.LOV.kYes)
                            {
                                sSQLQuery = CSQLManager.GetSQL(CEnumerator.Modules.kDocument, 46, colParameterValuesCME);
                                sCountQuery = CSQLManager.GetSQL(CEnumerator.Modules.kDocument, 46, oListSys);
                            }

                            else if (iShowProjectWiseIndependentDocuments == (int)CEnumerator.LOV.kNo)
                            {
                                sSQLQuery = CSQLManager.GetSQL(CEnumerator.Modules.kDocument, 45, colParameterValuesCME);
                                sCountQuery = CSQLManager.GetSQL(CEnumerator.Modules.kDocument, 45, oListSys);
                            }
                            #endregion
                        }

                        // sOrderBy is always empty when tested below, so the defaults always
                        // apply: LAST_EDITED_ON DESC for paged calls and CREATED_ON DESC
                        // otherwise.
                        string sOrderBy = string.Empty;

                        if (sFieldList.Length == 0)
                        {
                            #region Star All
                            // A page number above zero selects the paged form. Zero or a negative
                            // value gives a single MakeDistinct call that receives iRowCount
                            // directly.
                            if (iPageNumber > 0)
                            {
                                if (sOrderBy.Length == 0)
                                {
                                    sOrderBy = " LAST_EDITED_ON DESC";
                                }
                                // ROW_NUMBER orders by the chosen column and then by ITEM_ID, so
                                // rows with equal timestamps are numbered in a fixed order. The
                                // filter sits inside the derived table, so only filtered rows are
                                // numbered before MakePageWise applies iRowCount and iPageNumber.
                                oListQueries.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderBy + " ,ITEM_ID) AS ROWNUM,* FROM (" + CSQLManager.MakeDistinct(sSQLQuery, 0) + sFilterCondition + ") ROW_NUM", iRowCount, iPageNumber), sOrderBy, CEnumerator.DBManager.OrderBy.kAscending));
                            }
                                
                            else
                            {
                                if (sOrderBy.Length == 0)
                                {
                                    sOrderBy = " CREATED_ON DESC";
                                }
                                // In the unpaged form the filter is appended after the distinct
                                // query, and MakeOrder then adds the CREATED_ON ordering.
                                oListQueries.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQLQuery, iRowCount) + sFilterCondition, sOrderBy, CEnumerator.DBManager.OrderBy.kAscending));
                            }
                            #endregion
                        }
                        else
                        {
                            #region Star Specific
                            // The ordering and ROW_NUMBER clauses name these columns, so they are
                            // added when absent. The check is a substring test on the whole list:
                            // "TITLE" becomes "TITLE,LAST_EDITED_ON,CREATED_ON,ITEM_ID".
                            if (!sFieldList.Contains("LAST_EDITED_ON"))
                            {
                                sFieldList = sFieldList + "," + "LAST_EDITED_ON";
                            }

                            if (!sFieldList.Contains("CREATED_ON"))
                            {
                                sFieldList = sFieldList + "," + "CREATED_ON";
                            }

                            if (!sFieldList.Contains("ITEM_ID"))
                            {
                                sFieldList = sFieldList + "," + "ITEM_ID";
                            }

                            if (iPageNumber > 0)
                            {
                                if (sOrderBy.Length == 0)
                                {
                                    sOrderBy = " LAST_EDITED_ON DESC";
                                }

                                oListQueries.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sOrderBy + " ,ITEM_ID) AS ROWNUM,* FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQLQuery, sFieldList), 0) + sFilterCondition + ") ROW_NUM", iRowCount, iPageNumber), sOrderBy, CEnumerator.DBManager.OrderBy.kAscending));
                            }
                                
                            else
                            {
                                if (sOrderBy.Length == 0)
                                {
                                    sOrderBy = " CREATED_ON DESC";
                                }
                                oListQueries.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQLQuery, sFieldList), iRowCount) + sFilterCondition, sOrderBy, CEnumerator.DBManager.OrderBy.kAscending));
                            }
                            #endregion
                        }

                        // Only the exact value 1 adds the count. The count reuses the same filter,
                        // and FilterFields replaces its select list with COUNT(1) TOTAL_COUNT.
                        if (iShowCount == 1)
                        {
                            oListQueries.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sCountQuery, -1) + sFilterCondition, "COUNT(1) TOTAL_COUNT"));
                        }
                        break;

                    // FETCH ALL RECORDS OF REVISION BANK
                    case (int)CEnumerator.Object.kREV:

                        #region Fetch Document Against each level code
                        // Revision records use template 11 with the column list and key, with no
                        // project security, origin rule or paging, and are ordered by ITEM_ID
                        // DESC.
                        colParameterValuesCME = new List<string>();
                        colParameterValuesCME.Add(sCHAR_LIST);
                        colParameterValuesCME.Add(iGenoKey.ToString());

                        if (sFieldList.Length == 0)
                        {
                            oListQueries.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.kMessageBank, 11, colParameterValuesCME), iRowCount) + sFilterCondition, "ITEM_ID DESC", CEnumerator.DBManager.OrderBy.kAscending));
                        }
                        else
                        {
                            // ITEM_ID is appended only when no split entry equals it exactly,
                            // because the ordering names that column.
                            if (!(columnNames.Contains("ITEM_ID")))
                            {
                                sFieldList += ",ITEM_ID";
                            }

                            oListQueries.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.kMessageBank, 11, colParameterValuesCME), sFieldList), iRowCount) + sFilterCondition, "ITEM_ID DESC", CEnumerator.DBManager.OrderBy.kAscending));
                        }

                        // Dropping the column list leaves only the key, which is the single
                        // parameter count template 12 receives.
                        colParameterValuesCME.RemoveAt(0);

                        if (iShowCount == 1)
                        {
                            oListQueries.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.kMessageBank, 12, colParameterValuesCME), -1) + sFilterCondition, "COUNT(1) TOTAL_COUNT"));
                        }
                        #endregion

                        break;

                    // FETCH ALL RECORDS OF OFFLINE COMMENTS
                    case (int)CEnumerator.Object.kRTC:

                        #region Fetch Document Against each level code
                        colParameterValuesCME = new List<string>();
                        colParameterValuesCME.Add(sCHAR_LIST);
                        // This template takes only the column list, and its count template takes
                        // no parameters, so the key plays no part in this case.
                        sSQLQuery = CSQLManager.GetSQL(CEnumerator.Modules.kMessageBank, 15, colParameterValuesCME);
                        sCountQuery = CSQLManager.GetSQL(CEnumerator.Modules.kMessageBank, 16);

                        if (iEnableProjectSecurity == (int)CEnumerator.LOV.kYes)
                        {
                            #region Project Security Is enabled
                            colParameterValuesCME = new List<string>();
                            oListSys = null;
                            oListSys = new List<string>();

                            colParameterValuesCME.Add(sSQLQuery.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                            colParameterValuesCME.Add(moBaton.msLoginName);

                            oListSys.Add(sCountQuery.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                            oListSys.Add(moBaton.msLoginName);

                            // Only kYes and kNo choose a wrapper (48 or 47). Any other flag value
                            // leaves both queries unwrapped.
                            if (iShowProjectWiseIndependentDocuments == (int)CEnumerator.LOV.kYes)
                            {
                                sSQLQuery = CSQLManager.GetSQL(CEnumerator.Modules.kMessageBank, 48, colParameterValuesCME);
                                sCountQuery = CSQLManager.GetSQL(CEnumerator.Modules.kMessageBank, 48, oListSys);
                            }

                            else if (iShowProjectWiseIndependentDocuments == (int)CEnumerator.LOV.kNo)
                            {
                                sSQLQuery = CSQLManager.GetSQL(CEnumerator.Modules.kMessageBank, 47, colParameterValuesCME);
                                sCountQuery = CSQLManager.GetSQL(CEnumerator.Modules.kMessageBank, 47, oListSys);
                            }
                            #endregion
                        }

                        if (sFieldList.Length == 0)
                        {
                            oListQueries.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQLQuery, iRowCount) + sFilterCondition, "ITEM_ID DESC", CEnumerator.DBManager.OrderBy.kAscending));
                        }
                        else
                        {
                            if (!(columnNames.Contains("ITEM_ID")))
                            {
                                sFieldList += ",ITEM_ID";
                            }

                            oListQueries.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQLQuery, sFieldList), iRowCount) + sFilterCondition, "ITEM_ID DESC", CEnumerator.DBManager.OrderBy.kAscending));
                        }

                        if (iShowCount == 1)
                        {
                            oListQueries.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sCountQuery, -1) + sFilterCondition, "COUNT(1) TOTAL_COUNT"));
                        }
                        #endregion

                        break;

                    // FETCH ALL RECORDS OF TUR
                    case (int)CEnumerator.Object.kTUR:

                        #region Fetch Document Against each level code
                        colParameterValuesCME = new List<string>();
                        colParameterValuesCME.Add(sCHAR_LIST);
                        // This template number matches the settings lookup at the top, but here it
                        // is filled with the column list instead of an object code.
                        sSQLQuery = CSQLManager.GetSQL(CEnumerator.Modules.kMessageBank, 19, colParameterValuesCME);
                        sCountQuery = CSQLManager.GetSQL(CEnumerator.Modules.kMessageBank, 20);

                        if (iEnableProjectSecurity == (int)CEnumerator.LOV.kYes)
                        {
                            #region Project Security Is enabled
                            colParameterValuesCME = new List<string>();
                            oListSys = null;
                            oListSys = new List<string>();

                            colParameterValuesCME.Add(sSQLQuery.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                            colParameterValuesCME.Add(moBaton.msLoginName);

                            oListSys.Add(sCountQuery.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                            oListSys.Add(moBaton.msLoginName);

                            // As in the other cases, wrapper 50 or 49 is chosen only for kYes or
                            // kNo.
                            if (iShowProjectWiseIndependentDocuments == (int)CEnumerator.LOV.kYes)
                            {
                                sSQLQuery = CSQLManager.GetSQL(CEnumerator.Modules.kMessageBank, 50, colParameterValuesCME);
                                sCountQuery = CSQLManager.GetSQL(CEnumerator.Modules.kMessageBank, 50, oListSys);
                            }

                            else if (iShowProjectWiseIndependentDocuments == (int)CEnumerator.LOV.kNo)
                            {
                                sSQLQuery = CSQLManager.GetSQL(CEnumerator.Modules.kMessageBank, 49, colParameterValuesCME);
                                sCountQuery = CSQLManager.GetSQL(CEnumerator.Modules.kMessageBank, 49, oListSys);
                            }
                            #endregion
                        }

                        if (sFieldList.Length == 0)
                        {
                            oListQueries.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQLQuery, iRowCount) + sFilterCondition, "ITEM_ID DESC", CEnumerator.DBManager.OrderBy.kAscending));
                        }
                        else
                        {
                            if (!(columnNames.Contains("ITEM_ID")))
                            {
                                sFieldList += ",ITEM_ID";
                            }
                            oListQueries.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQLQuery, sFieldList), iRowCount) + sFilterCondition, "ITEM_ID DESC", CEnumerator.DBManager.OrderBy.kAscending));
                        }

                        if (iShowCount == 1)
                        {
                            oListQueries.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sCountQuery, -1) + sFilterCondition, "COUNT(1) TOTAL_COUNT"));
                        }
                        #endregion

                        break;

                    // FETCH ALL RECORDS OF TKL
                    case (int)CEnumerator.Object.kTKL:

                        colParameterValuesCME = new List<string>();
                        colParameterValuesCME.Add(sCHAR_LIST);
                        colParameterValuesCME.Add(iGenoKey.ToString());

                        // Template 23 takes the column list and key. Removing the first entry
                        // leaves only the key for count template 24.
                        sSQLQuery = CSQLManager.GetSQL(CEnumerator.Modules.kMessageBank, 23, colParameterValuesCME);

                        colParameterValuesCME.RemoveAt(0);
                        sCountQuery = CSQLManager.GetSQL(CEnumerator.Modules.kMessageBank, 24, colParameterValuesCME);


                        // This case uses wrapper 51 whenever project security is on, whatever the
                        // independent-documents flag says.
                        if (iEnableProjectSecurity == (int)CEnumerator.LOV.kYes)
                        {
                            #region Project Security Is enabled
                            colParameterValuesCME = new List<string>();

                            colParameterValuesCME.Add(sSQLQuery.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                            colParameterValuesCME.Add(moBaton.msLoginName);

                            oListSys = new List<string>();

                            oListSys.Add(sCountQuery.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                            oListSys.Add(moBaton.msLoginName);

                            sSQLQuery = CSQLManager.GetSQL(CEnumerator.Modules.kMessageBank, 51, colParameterValuesCME);
                            sCountQuery = CSQLManager.GetSQL(CEnumerator.Modules.kMessageBank, 51, oListSys);
                            #endregion
                        }

                        if (sFieldList.Length == 0)
                        {
                            oListQueries.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQLQuery, iRowCount) + sFilterCondition, "ITEM_ID DESC", CEnumerator.DBManager.OrderBy.kAscending));
                        }
                        else
                        {
                            if (!(columnNames.Contains("ITEM_ID")))
                            {
                                sFieldList += ",ITEM_ID";
                            }

                            oListQueries.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQLQuery, sFieldList), iRowCount) + sFilterCondition, "ITEM_ID DESC", CEnumerator.DBManager.OrderBy.kAscending));
                        }

                        if (iShowCount == 1)
                        {
                            oListQueries.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sCountQuery, -1) + sFilterCondition, "COUNT(1) TOTAL_COUNT"));
                        }

                        break;

                    // FETCH ALL RECORDS OF TRL
                    case (int)CEnumerator.Object.kTRL:

                        colParameterValuesCME = new List<string>();
                        colParameterValuesCME.Add(sCHAR_LIST);
                        sSQLQuery = CSQLManager.GetSQL(CEnumerator.Modules.kMessageBank, 27, colParameterValuesCME);
                        sCountQuery = CSQLManager.GetSQL(CEnumerator.Modules.kMessageBank, 28);

                        // Wrapper 52 likewise applies whenever project security is on, regardless
                        // of the independent-documents flag.
                        if (iEnableProjectSecurity == (int)CEnumerator.LOV.kYes)
                        {
                            #region Project Security Is enabled
                            colParameterValuesCME = new List<string>();

                            colParameterValuesCME.Add(sSQLQuery.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                            colParameterValuesCME.Add(moBaton.msLoginName);

                            oListSys = new List<string>();

                            oListSys.Add(sCountQuery.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                            oListSys.Add(moBaton.msLoginName);

                            sSQLQuery = CSQLManager.GetSQL(CEnumerator.Modules.kMessageBank, 52, colParameterValuesCME);
                            sCountQuery = CSQLManager.GetSQL(CEnumerator.Modules.kMessageBank, 52, oListSys);
                            #endregion
                        }

                        if (sFieldList.Length == 0)
                        {
                            oListQueries.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQLQuery, iRowCount) + sFilterCondition, "ITEM_ID DESC", CEnumerator.DBManager.OrderBy.kAscending));
                        }
                        else
                        {
                            if (!(columnNames.Contains("ITEM_ID")))
                            {
                                sFieldList += ",ITEM_ID";
                            }

                            oListQueries.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQLQuery, sFieldList), iRowCount) + sFilterCondition, "ITEM_ID DESC", CEnumerator.DBManager.OrderBy.kAscending));
                        }

                        if (iShowCount == 1)
                        {
                            oListQueries.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sCountQuery,-1) + sFilterCondition, "COUNT(1) TOTAL_COUNT"));
                        }

                        break;

                    // FETCH ALL RECORDS OF SCN - RA
                    case (int)CEnumerator.Object.kSCNR: //SCN - RA Explorer

                        colParameterValuesCME = new List<string>();

                        

                        colParameterValuesCME.Add(sCHAR_LIST);
                        // The category comes from oDS, the object lookup at the top, so this case
                        // depends on that lookup having run. The category is the only parameter
                        // left for count template 32.
                        colParameterValuesCME.Add(oDS.Tables[0].Rows[0]["OBJECT_CATEGORY"].ToString());

                        sSQLQuery = CSQLManager.GetSQL(CEnumerator.Modules.kMessageBank, 31, colParameterValuesCME);

                        colParameterValuesCME.RemoveAt(0);
                        sCountQuery = CSQLManager.GetSQL(CEnumerator.Modules.kMessageBank, 32, colParameterValuesCME);

                        // This case has no project security wrapping and always orders by
                        // CREATED_ON DESC, both in its paged and its unpaged form.
                        if (sFieldList.Length == 0)
                        {
                            #region Explorer Records fetched with Default order
                            if (iPageNumber > 0)
                            {
                                oListQueries.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY CREATED_ON DESC ,ITEM_ID) AS ROWNUM,* FROM (" + CSQLManager.MakeDistinct(sSQLQuery, 0) + sFilterCondition + ") ROW_NUM", iRowCount, iPageNumber), "CREATED_ON DESC", CEnumerator.DBManager.OrderBy.kAscending));
                            }
                               
                            else
                                oListQueries.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQLQuery, iRowCount) + sFilterCondition, "CREATED_ON DESC", CEnumerator.DBManager.OrderBy.kAscending));
                            #endregion
                        }
                        else
                        {
                            #region Explorer Records fetched with Specific order
                            // CREATED_ON is appended when the caller's list lacks it, because both
                            // orderings here name it.
                            if (!(columnNames.Contains("CREATED_ON")))
                            {
                                sFieldList += ",CREATED_ON";
                            }

                            if (iPageNumber > 0)
                            {
                                oListQueries.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY CREATED_ON DESC ,ITEM_ID) AS ROWNUM,* FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQLQuery, sFieldList), 0) + sFilterCondition + ") ROW_NUM", iRowCount, iPageNumber), "CREATED_ON DESC", CEnumerator.DBManager.OrderBy.kAscending));
                            }                                
                            else
                                oListQueries.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQLQuery, sFieldList), iRowCount) + sFilterCondition, "CREATED_ON DESC", CEnumerator.DBManager.OrderBy.kAscending));
                            #endregion
                        }

                        colParameterValuesCME.RemoveAt(0);

                        if (iShowCount == 1)
                        {
                            oListQueries.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sCountQuery, -1) + sFilterCondition, "COUNT(1) TOTAL_COUNT"));
                        }

                        break;

                    // FETCH ALL RECORDS OF SCN - RE
                    case (int)CEnumerator.Object.kSCNE: //SCN - RE Explorer

                        // Both templates here take no parameters. With project security on, they
                        // are wrapped by template 53 regardless of the independent-documents flag.
                        sSQLQuery = CSQLManager.GetSQL(CEnumerator.Modules.kMessageBank, 35);
                        sCountQuery = CSQLManager.GetSQL(CEnumerator.Modules.kMessageBank, 36);

                        if (iEnableProjectSecurity == (int)CEnumerator.LOV.kYes)
                        {
                            #region Project Security Is enabled
                            colParameterValuesCME = new List<string>();

                            colParameterValuesCME.Add(sSQLQuery.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                            colParameterValuesCME.Add(moBaton.msLoginName);

                            oListSys = new List<string>();

                            oListSys.Add(sCountQuery.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                            oListSys.Add(moBaton.msLoginName);

                            sSQLQuery = CSQLManager.GetSQL(CEnumerator.Modules.kMessageBank, 53, colParameterValuesCME);
                            sCountQuery = CSQLManager.GetSQL(CEnumerator.Modules.kMessageBank, 53, oListSys);
                            #endregion
                        }

                        if (sFieldList.Length == 0)
                        {
                            oListQueries.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQLQuery, iRowCount) + sFilterCondition, "ITEM_ID DESC", CEnumerator.DBManager.OrderBy.kAscending));
                        }
                        else
                        {
                            if (!(columnNames.Contains("ITEM_ID")))
                            {
                                sFieldList += ",ITEM_ID";
                            }

                            oListQueries.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQLQuery, sFieldList), iRowCount) + sFilterCondition, "ITEM_ID DESC", CEnumerator.DBManager.OrderBy.kAscending));
                        }

                        if (iShowCount == 1)
                        {
                            oListQueries.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sCountQuery, -1) + sFilterCondition, "COUNT(1) TOTAL_COUNT"));
                        }

                        break;

                    case (int)CEnumerator.Object.kTKLSummary:

                        // The summary uses fixed templates 37 and 38, with no security wrapping,
                        // no paging and no parameters.
                        if (sFieldList.Length == 0)
                        {
                            oListQueries.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.kMessageBank, 37), iRowCount) + sFilterCondition, "ITEM_ID DESC", CEnumerator.DBManager.OrderBy.kAscending));
                        }
                        else
                        {
                            if (!(columnNames.Contains("ITEM_ID")))
                            {
                                sFieldList += ",ITEM_ID";
                            }

                            oListQueries.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.kMessageBank, 37), sFieldList), iRowCount) + sFilterCondition, "ITEM_ID DESC", CEnumerator.DBManager.OrderBy.kAscending));
                        }

                        if (iShowCount == 1)
                        {
                            oListQueries.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.kMessageBank, 38), -1) + sFilterCondition, "COUNT(1) TOTAL_COUNT"));
                        }
                        break;

                    // Object types with no case build no queries and report success.
                    default:
                        ret = CEnumerator.ReturnCode.kSuccess;
                        break;
                }

                // For kREV and kTKLSummary, sSQLQuery is not reassigned in their cases, so this
                // test sees the text left from the object lookup.
                if (sSQLQuery.Length > 0)
                {
                    // One batched fetch returns the rows as table 0 and the optional count as
                    // table 1, replacing whatever DataSet the caller passed.
                    oDsExplorer = oDbMgr.GetData(oListQueries, bAllowDirtyReads);

                    // A null result or one with no tables adds message 221 and returns the current
                    // code, which is kFailure unless the default case set kSuccess.
                    if (oDsExplorer == null || oDsExplorer.Tables.Count == 0)
                    {
                        //No Records Returned For Explorer
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.kMessageBank, 221), String.Empty, -1, -1);
                        return ret;
                    }

                    // Success needs only at least one table. An empty table 0 still counts as
                    // success.
                    ret = CEnumerator.ReturnCode.kSuccess;
                }
                #region Exceptional Handling Section
            }
            catch (Exception e)
            {
                // The exception text becomes the parameter of message 1. ret keeps the value it
                // had when the exception was thrown.
                oListSys = new List<string>();
                oListSys.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.kMessageBank, 1, oListSys), String.Empty, -1, -1);
            }
            finally
            {
                // Runs on every exit, including the early returns inside the try block, and the
                // references are cleared afterwards.
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.kDiagnosisCompleted);

                oDiagnostics = null;
                oDS = null;
                oDsSecurity = null;
                oListQueries = null;
                oDbMgr = null;
                oListSys = null;
                colParameterValuesCME = null;
                oDsEframe = null;
                oDsConfig = null;
            }
            #endregion

            return ret;
        }
    }
}
