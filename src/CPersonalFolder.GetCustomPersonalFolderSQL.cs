/*
 * Builds the pair of SQL statements behind a custom personal-folder criterion. It loads the
 * criterion record by id, splits its SQL_ID_1 and SQL_ID_2 columns into a module and query number
 * for a pre query and a post query, and looks up the user's origin and status. The record's
 * OBJECT_TYPE and the criterion id then decide how the caller's sParameters are reshaped before
 * each GetSQL call, and every branch appends the pre statement to sSql before the post one. Both
 * sParameters and sSql are changed in place, so the caller sees the reshaped list. Errors are
 * reported through moBaton.Messages rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Security;

using Wrench_Utilities;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_SQLBank;
using SQL = Wrench_Shared.CEnumerator.PersonalFolder.SQL;

namespace PelvaNix
{
    public partial class CPersonalFolder
    {

        #region Custom Criteria (Personal Folder)
        /// <summary>
        /// Returns SQL for custom criteria generation
        /// </summary>
        public CEnumerator.ReturnCode GetCustomPersonalFolderSQL(int iCriteriaId, string sRowCount, List<string> sParameters, ref List<string> sSql, string sFilterCondition = "")
        {
            CDiagnostics DiagnosticsMgr = new CDiagnostics(ref moBaton);
            // Stays GeneralError on every early return and on any exception; only the step after
            // the filter loop sets Success.
            CEnumerator.ReturnCode lnReturnCode = CEnumerator.ReturnCode.GeneralError;
            CDBManager DBMgr = null;
            List<string> sTempParameters = null;
            List<string> sWhereClauses = null;
            List<string> sExceptionDetails = null;
            DataSet lods = null;
            string lsSQL = String.Empty;
            string lsPreSQL = String.Empty;
            string lsPostSQL = String.Empty;
            string lsSQLSearch = String.Empty;
            string lsStatus = String.Empty;
            string lsLoginName = String.Empty;
            int lnPreModule = -1;
            int lnPreId = -1;
            int lnPostModule = -1;
            int lnPostId = -1;
            int lnSecObjType = -1;
            int lnSecUserOrigin = -1;
            CTools Tools = new CTools(ref moBaton);
            CUtility Util = new CUtility(ref moBaton);
            int lnWBSDisplayChoice = 0;
            string lsOddLevel = String.Empty;

            try
            {
                DiagnosticsMgr.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entering);

                // Ids below 1 are rejected before any database work. The return inside try still
                // runs the finally block, so the Leaving trace is written.
                if (iCriteriaId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Messages, 2), "", -1, -1, "", 1);
                    return lnReturnCode;
                }

                sTempParameters = new List<string>();

                DBMgr = new CDBManager(ref moBaton);
                lods = new DataSet();

                sTempParameters.Add(iCriteriaId.ToString());
                // The second parameter is the language-specific name of the criterion name column,
                // resolved through Tools.
                sTempParameters.Add(Tools.GetLanguageSpecificField("SYS_CRITERIA_NAME"));
                lods = DBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Messages, (int)SQL.CUSTOM_CRITERIA_GET, sTempParameters), false);
                // A missing criterion (null result, no table or no row) gets the same message and
                // return code as an invalid id.
                if (lods == null || lods.Tables.Count <= 0 || lods.Tables[0].Rows.Count <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Messages, 2), "", -1, -1, "", 1);
                    return lnReturnCode;
                }
                // TryParse sets lnSecObjType to 0 when OBJECT_TYPE is not a number, so such a
                // record is handled by the case 0 branch below.
                Int32.TryParse(lods.Tables[0].Rows[0]["OBJECT_TYPE"].ToString(), out lnSecObjType);
                lsSQL = String.Empty;
                lsSQL = lods.Tables[0].Rows[0]["SQL_ID_1"].ToString();
                if (lsSQL.Length > 0)
                {
                    // SQL_ID_1 holds a module number and a query id joined by the separator; for
                    // example "3_#WRENCH_SEPERATOR#_41" gives module 3 and id 41. A non-numeric or
                    // missing part throws into the catch, which returns GeneralError, and an empty
                    // column leaves both values at -1.
                    string[] lsArray = lsSQL.Split(new string[] { "_#WRENCH_SEPERATOR#_" }, StringSplitOptions.None);
                    lnPreModule = Convert.ToInt32(lsArray[0]);
                    lnPreId = Convert.ToInt32(lsArray[1]);
                }
                lsSQL = String.Empty;
                lsSQL = lods.Tables[0].Rows[0]["SQL_ID_2"].ToString();
                if (lsSQL.Length > 0)
                {
                    // Same format for the post query; this module and id build the second
                    // statement that each branch adds.
                    string[] lsArray = lsSQL.Split(new string[] { "_#WRENCH_SEPERATOR#_" }, StringSplitOptions.None);
                    lnPostModule = Convert.ToInt32(lsArray[0]);
                    lnPostId = Convert.ToInt32(lsArray[1]);
                }
                // Origin and status feed the External checks in criteria 6, 10, 2 and 3, where
                // external users get an empty status parameter in place of lsStatus.
                Util.GetUserOrigin(this.moBaton.msLoginName, ref lnSecUserOrigin, ref lsOddLevel, ref lsStatus);

                // An object type or criterion id with no matching case adds nothing to sSql, yet
                // the method still ends with Success.
                switch (lnSecObjType)
                {
                    //Transmittal
                    case 0:
                        switch (iCriteriaId)
                        {
                            //General
                            case 4:
                                // Criterion 4 passes the filter as an extra parameter, with its
                                // quotes swapped for the token, instead of having it appended at
                                // the end; the filter loop below skips id 4 for this reason.
                                sParameters.Add(sFilterCondition.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                                sSql.Add(CSQLManager.GetSQL((CEnumerator.Modules)lnPreModule, lnPreId, sParameters));
                                // For the post query the caller's clause at index 2 gets its
                                // quotes swapped in place and index 5 is set to the filter. Index
                                // 5 is the entry added above only when the caller sent exactly
                                // five parameters.
                                sParameters[2] = sParameters[2].Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*");
                                sParameters[5] = sFilterCondition.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*");
                                sSql.Add(CSQLManager.GetSQL((CEnumerator.Modules)lnPostModule, lnPostId, sParameters));
                                break;
                            //Pending Transmittals : Sent
                            case 5:
                                // The pre query uses the caller's list untouched. The post query
                                // then gets index 0 cleared and the quotes in index 2 swapped, and
                                // the caller keeps these changes.
                                sSql.Add(CSQLManager.GetSQL((CEnumerator.Modules)lnPreModule, lnPreId, sParameters));
                                sParameters[0] = "";
                                sParameters[2] = sParameters[2].Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*");
                                sSql.Add(CSQLManager.GetSQL((CEnumerator.Modules)lnPostModule, lnPostId, sParameters));
                                break;
                            //Pending Transmittals : Receive/Ack
                            case 6:
                                // Builds a fresh list so the caller's parameters stay unchanged:
                                // index 4, index 0, a status value and the optional criteria
                                // clause. sParameters must hold at least five entries, or the
                                // lookup throws into the catch.
                                sTempParameters = new List<string>();
                                sTempParameters.Add(sParameters[4]);
                                sTempParameters.Add(sParameters[0]);
                                if (lnSecUserOrigin == Convert.ToInt32(CEnumerator.TransmittalOrigin.External))
                                {
                                    sTempParameters.Add("");
                                }
                                else
                                {
                                    sTempParameters.Add(lsStatus);
                                }
                                // A non-empty clause is prefixed with " AND " so it can follow the
                                // query's existing conditions; an empty one becomes a blank
                                // parameter. The same pattern recurs in the later branches.
                                if (sParameters[2].Length > 0)
                                    sTempParameters.Add(" AND " + sParameters[2]);
                                else
                                    sTempParameters.Add("");
                                sSql.Add(CSQLManager.GetSQL((CEnumerator.Modules)lnPreModule, lnPreId, sTempParameters));

                                sTempParameters = null;
                                // The post list keeps the same shape but blanks both middle
                                // positions, so the status value reaches only the pre query.
                                sTempParameters = new List<string>();
                                sTempParameters.Add(sParameters[4]);
                                sTempParameters.Add(sParameters[0]);
                                sTempParameters.Add(string.Empty);
                                sTempParameters.Add(string.Empty);
                                if (sParameters[2].Length > 0)
                                    sTempParameters.Add(" AND " + sParameters[2]);
                                else
                                    sTempParameters.Add("");
                                sSql.Add(CSQLManager.GetSQL((CEnumerator.Modules)lnPostModule, lnPostId, sTempParameters));
                                break;
                            //Pending Transmittals : Acknowledged
                            case 11:
                                // Login name plus the optional clause; the same list feeds both
                                // queries.
                                sTempParameters = new List<string>();
                                //Pre SQL
                                sTempParameters.Add(moBaton.msLoginName);
                                if (sParameters[2].Length > 0)
                                    sTempParameters.Add(" AND " + sParameters[2]);
                                else
                                    sTempParameters.Add("");
                                sSql.Add(CSQLManager.GetSQL((CEnumerator.Modules)lnPreModule, lnPreId, sTempParameters));
                                //Post SQL
                                sSql.Add(CSQLManager.GetSQL((CEnumerator.Modules)lnPostModule, lnPostId, sTempParameters));
                                break;
                        }
                        break;
                    //WBS
                    case 1:
                        // Reads the WBS display style from CONFIG_WBS, which picks the WBS search
                        // clause built next; "WD." is passed as that clause's only parameter.
                        DBMgr.GetFieldValue("CONFIG_WBS", "WBS_LEVEL_DISPLAY_STYLE", ref lnWBSDisplayChoice);
                        sWhereClauses = new List<string>();
                        sWhereClauses.Add("WD.");
                        switch (lnWBSDisplayChoice)
                        {
                            // WBS_WBS_NAME selects the RFDNAME1 clause. WBS_NAME_WBS and any
                            // unrecognised value select the RFDNAME clause.
                            case (int)CEnumerator.WBSLevelDisplayStyle.WBS_WBS_NAME: //RFDNAME1
                                lsSQLSearch = CSQLManager.GetSQL(CEnumerator.Modules.TRANSMITTAL, (int)SQL.TRANSMITTAL_WBS_WHERE_RFDNAME1, sWhereClauses);
                                break;
                            case (int)CEnumerator.WBSLevelDisplayStyle.WBS_NAME_WBS: //RFDNAME
                                lsSQLSearch = CSQLManager.GetSQL(CEnumerator.Modules.TRANSMITTAL, (int)SQL.TRANSMITTAL_WBS_WHERE_RFDNAME, sWhereClauses);
                                break;
                            default:
                                lsSQLSearch = CSQLManager.GetSQL(CEnumerator.Modules.TRANSMITTAL, (int)SQL.TRANSMITTAL_WBS_WHERE_RFDNAME, sWhereClauses);
                                break;
                        }
                        switch(iCriteriaId)
                        {
                            //Pending Transmittals : Sent
                            case 10:
                                // Like criterion 6, but led by sRowCount and followed by the WBS
                                // search clause with its quotes swapped. Here one list serves both
                                // queries, so the status value reaches the post query too.
                                sTempParameters = new List<string>();
                                sTempParameters.Add(sRowCount);
                                sTempParameters.Add(sParameters[4]);
                                sTempParameters.Add(sParameters[0]);
                                if (lnSecUserOrigin == Convert.ToInt32(CEnumerator.TransmittalOrigin.External))
                                {
                                    sTempParameters.Add("");
                                }
                                else
                                {
                                    sTempParameters.Add(lsStatus);
                                }
                                if (sParameters[2].Length > 0)
                                    sTempParameters.Add(" AND " + sParameters[2]);
                                else
                                    sTempParameters.Add("");
                                sTempParameters.Add(lsSQLSearch.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));//for WBS search of Pre SQL
                                sSql.Add(CSQLManager.GetSQL((CEnumerator.Modules)lnPreModule, lnPreId, sTempParameters));
                                sSql.Add(CSQLManager.GetSQL((CEnumerator.Modules)lnPostModule, lnPostId, sTempParameters));
                                break;
                            //Pending Transmittals : Acknowledged
                            case 12:
                                // Criterion 12 is criterion 11 with the WBS search clause added as
                                // a third parameter.
                                sTempParameters = new List<string>();
                                //Pre SQL
                                sTempParameters.Add(moBaton.msLoginName);
                                if (sParameters[2].Length > 0)
                                    sTempParameters.Add(" AND " + sParameters[2]);
                                else
                                    sTempParameters.Add("");
                                sTempParameters.Add(lsSQLSearch.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                                sSql.Add(CSQLManager.GetSQL((CEnumerator.Modules)lnPreModule, lnPreId, sTempParameters));

                                //Post SQL
                                sSql.Add(CSQLManager.GetSQL((CEnumerator.Modules)lnPostModule, lnPostId, sTempParameters));
                                break;
                        }
                        break;
              

                    //Submittal
                    case (int)CEnumerator.Modules.SUBMITTAL:
                        switch (iCriteriaId)
                        {
                            //General
                            case 8:
                                //Criteria Clause
                                lsLoginName = (moBaton.msLoginName ?? String.Empty).Replace("'", "''");
                                // The login name has its quotes doubled (null becomes empty)
                                // before it is embedded, then every quote in the finished clause
                                // is swapped for the token. For login a'b the clause is "
                                // SM.CREATED_BY='a''b'" before that swap.
                                lsPreSQL = " SM.CREATED_BY=" + "'" + lsLoginName + "'";
                                lsPreSQL = lsPreSQL.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*");
                                // The creator clause is ANDed onto any caller clause at index 2,
                                // or becomes index 2 when that is empty.
                                if (sParameters[2].Length > 0)
                                    sParameters[2] += " AND " + lsPreSQL;
                                else
                                    sParameters[2] = lsPreSQL;

                                //Pre SQL
                                sParameters.Add(Tools.GetLanguageSpecificField("DESCRIPTION"));
                                // The pre query gets the full list with the language-specific
                                // description column appended at the end.
                                sSql.Add(CSQLManager.GetSQL((CEnumerator.Modules)lnPreModule, lnPreId, sParameters));

                                //Post SQL
                                sParameters.RemoveAt(0);
                                // After RemoveAt(0) every entry shifts down one, so index 1 is now
                                // the former criteria clause. Its remaining quotes are swapped,
                                // and the post query receives the shortened list, which the caller
                                // also keeps.
                                sParameters[1] = sParameters[1].Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*");
                                sSql.Add(CSQLManager.GetSQL((CEnumerator.Modules)lnPostModule, lnPostId, sParameters));
                                break;
                            ///Pending Submittal
                            case 9:
                                //Criteria Clause
                                lsLoginName = (moBaton.msLoginName ?? String.Empty).Replace("'", "''");
                                // Pending submittals match the user as a TO or CC recipient and
                                // exclude drafts. For login x the clause reads
                                // (SR_TO.LOGIN_NAME='x' OR SR_CC.LOGIN_NAME='x') AND
                                // SM.SUBMITTAL_STATUS <> followed by the draft value.
                                lsPreSQL = "(SR_TO.LOGIN_NAME="
                                           + "'" + lsLoginName + "'"
                                           + " OR "
                                           + "SR_CC.LOGIN_NAME="
                                           + "'" + lsLoginName + "'" + ")";
                                lsPreSQL += " AND SM.SUBMITTAL_STATUS <> " + (int)CEnumerator.SubmittalStatus.DRAFT;
                                lsPreSQL = lsPreSQL.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*");
                                if (sParameters[2].Length > 0)
                                    sParameters[2] += " AND " + lsPreSQL;
                                else
                                    sParameters[2] = lsPreSQL;

                                //Pre SQL
                                sParameters.Add(Tools.GetLanguageSpecificField("DESCRIPTION"));
                                sSql.Add(CSQLManager.GetSQL((CEnumerator.Modules)lnPreModule, lnPreId, sParameters));

                                //Post SQL
                                sParameters.RemoveAt(0);
                                sParameters[1] = sParameters[1].Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*");
                                sSql.Add(CSQLManager.GetSQL((CEnumerator.Modules)lnPostModule, lnPostId, sParameters));

                                break;
                        }
                        break;

                    //Journallog
                    case 13:
                        lsPostSQL = string.Empty;
                        // The journal log access query goes into index 3 for both criteria. If it
                        // cannot be built, the method returns GeneralError without adding anything
                        // to sSql.
                        if (Util.GetTransmittalAccessQuery((int)CEnumerator.Modules.JOURNALLOG, ref lsPostSQL) == CEnumerator.ReturnCode.GeneralError)
                            return lnReturnCode;
                        sParameters[3] = lsPostSQL;
                        switch (iCriteriaId)
                        {
                            ///Notepad
                            case 7:
                                //Pre SQL
                                sSql.Add(CSQLManager.GetSQL((CEnumerator.Modules)lnPreModule, lnPreId, sParameters));

                                //Post SQL
                                sParameters.RemoveAt(0);
                                // As with submittals, the post query gets the list shifted by one,
                                // so the access query moves to index 2 and the criteria clause to
                                // index 1.
                                sParameters[1] = sParameters[1].Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*");
                                sSql.Add(CSQLManager.GetSQL((CEnumerator.Modules)lnPostModule, lnPostId, sParameters));
                                break;
                            //Own Entries
                            case 13:
                                //Pre SQL
                                if (sParameters[2].Length == 0)
                                    sParameters[2] = "1=1";
                                // An empty clause was replaced by 1=1 just above, so the query
                                // always has a condition in that position.
                                sSql.Add(CSQLManager.GetSQL((CEnumerator.Modules)lnPreModule, lnPreId, sParameters));
                                //Post SQL                                
                                sParameters[1] = sParameters[1].Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*");
                                // Unlike criterion 7, the list is not shifted here, so the quote
                                // swap before the post query acts on the caller's index 1 rather
                                // than on the criteria clause.
                                sSql.Add(CSQLManager.GetSQL((CEnumerator.Modules)lnPostModule, lnPostId, sParameters));
                                break;
                        }
                        break;
                    //RFD
                    case 19:
                        switch (iCriteriaId)
                        {
                            //Resolution
                            case 1:
                                // Resolution appends two blanks and the text <>-1. The clause at
                                // index 2 is quote-swapped and prefixed with " AND ", or emptied,
                                // and one list serves both queries.
                                sParameters.Add(string.Empty);
                                sParameters.Add(string.Empty);
                                sParameters.Add("<>-1");

                                if (sParameters[2].Length > 0)
                                    sParameters[2] = " AND " + sParameters[2].Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*");
                                else
                                    sParameters[2] = "";

                                sSql.Add(CSQLManager.GetSQL((CEnumerator.Modules)lnPreModule, lnPreId, sParameters));
                                sSql.Add(CSQLManager.GetSQL((CEnumerator.Modules)lnPostModule, lnPostId, sParameters));
                                break;
                            //RFD Distribution
                            case 2:
                                // Distribution appends the distribution sub-status, a comma-joined
                                // pair of the distribution and acknowledgement sub-statuses, the
                                // text <>-1 and the status value, which is blank for external
                                // users.
                                sParameters.Add(((int)CEnumerator.RFDSubStatus.DISTRIBUTION).ToString());
                                sParameters.Add(((int)CEnumerator.RFDSubStatus.DISTRIBUTION).ToString() + "," + ((int)CEnumerator.RFDSubStatus.ACKNOWLEDGEMENT).ToString());
                                sParameters.Add("<>-1");

                                if (lnSecUserOrigin == Convert.ToInt32(CEnumerator.TransmittalOrigin.External))
                                {
                                    sParameters.Add("");
                                }
                                else
                                {
                                    sParameters.Add(lsStatus);
                                }

                                if (sParameters[2].Length > 0)
                                    sParameters[2] = " AND " + sParameters[2].Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*");
                                else
                                    sParameters[2] = "";

                                sSql.Add(CSQLManager.GetSQL((CEnumerator.Modules)lnPreModule, lnPreId, sParameters));
                                sSql.Add(CSQLManager.GetSQL((CEnumerator.Modules)lnPostModule, lnPostId, sParameters));
                                break;
                            //RFD Feedback
                            case 3:
                                // Feedback appends 0, 0, <>-1 and the status value; only the post
                                // query sees index 0 cleared.
                                sParameters.Add((0).ToString());
                                sParameters.Add((0).ToString());
                                sParameters.Add("<>-1");

                                if (lnSecUserOrigin == Convert.ToInt32(CEnumerator.TransmittalOrigin.External))
                                {
                                    sParameters.Add("");
                                }
                                else
                                {
                                    sParameters.Add(lsStatus);
                                }

                                if (sParameters[2].Length > 0)
                                    sParameters[2] = " AND " + sParameters[2].Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*");
                                else
                                    sParameters[2] = "";

                                sSql.Add(CSQLManager.GetSQL((CEnumerator.Modules)lnPreModule, lnPreId, sParameters));
                                sParameters[0] = "";
                                sSql.Add(CSQLManager.GetSQL((CEnumerator.Modules)lnPostModule, lnPostId, sParameters));
                                break;
                        }
                        break;
                    //Interchange
                    case (int)CEnumerator.Modules.INTERCHANGE:
                        // Pending interchanges pass the caller's list to both queries unchanged.
                        switch (iCriteriaId)
                        {
                            //Pending Interchanges
                            case 14:
                                //Pre SQL
                                sSql.Add(CSQLManager.GetSQL((CEnumerator.Modules)lnPreModule, lnPreId, sParameters));

                                //Post SQL                                
                                sSql.Add(CSQLManager.GetSQL((CEnumerator.Modules)lnPostModule, lnPostId, sParameters));
                                break;
                        }
                        break;
                    //User
                    case (int)CEnumerator.Modules.User:
                        switch (iCriteriaId)
                        {
                            case 15:
                                // The user criterion sends the login name, then the caller's index
                                // 1 and index 0 in reversed order, to both queries.
                                sTempParameters = new List<string>();
                                sTempParameters.Add(moBaton.msLoginName);
                                sTempParameters.Add(sParameters[1]);
                                sTempParameters.Add(sParameters[0]);

                                //Pre SQL
                                sSql.Add(CSQLManager.GetSQL((CEnumerator.Modules)lnPreModule, lnPreId, sTempParameters));

                                //Post SQL                                
                                sSql.Add(CSQLManager.GetSQL((CEnumerator.Modules)lnPostModule, lnPostId, sTempParameters));
                                break;
                        }
                        break;
                }

                //Add Filter
                if ((sFilterCondition.Length > 0) && (sSql.Count > 0) && (iCriteriaId != 4))
                {
                    // Appends the raw filter to every string in sSql, including any the caller put
                    // there before the call. For example, a filter " AND X=1" over two new
                    // statements is added to both. Criterion 4 is excluded because it already
                    // carried the filter as a parameter.
                    for (int lnRowCounter = 0; lnRowCounter < sSql.Count; lnRowCounter++)
                    {
                        sSql[lnRowCounter] += sFilterCondition;
                    }
                }
                // Reached only when there was no early return and no exception.
                lnReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception e)
            {
                sExceptionDetails = new List<string>();
                sExceptionDetails.Add(e.Message);
                // The exception text becomes the message parameter. The exception is not rethrown,
                // so the caller sees only GeneralError.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Messages, 1, sExceptionDetails), "", -1, -1, "", 1);
            }
            finally
            {
                // Runs after early returns too, so every Entering trace has a matching Leaving
                // trace.
                DiagnosticsMgr.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Leaving);
                DiagnosticsMgr = null;
                DBMgr = null;
                sTempParameters = null;
                lods = null;
                sExceptionDetails = null;
                sWhereClauses = null;
                Util = null;
            }
            return lnReturnCode;
        }
        #endregion
    }
}
