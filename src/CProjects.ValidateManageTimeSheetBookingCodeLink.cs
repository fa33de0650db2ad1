/*
 * Validates a request to link and delink timesheet booking codes against disciplines, activities
 * and roles of one project order, and only returns SUCCESS when every check passes. The input
 * DataSet must hold at least seven tables and an INPUT_MAIN row with a numeric ORDER_ID; a
 * separate data validator then runs, the order must exist in ORDER_MASTER, and the login must pass
 * the project EDIT security check. Each optional link or delink table present with rows is checked
 * in turn: duplicates within the input, counts of distinct ids against counts returned by batched
 * queries, and whether a delink would remove every current link for a booking-code/origin pair.
 * Rule violations add a message to moBaton.Messages and clear a shared flag so later checks still
 * run, while malformed query results or any exception end the method early with FAILURE.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CProjects
    {
        /// <summary>
        /// To Validation Project Booking Code Resource Type Data Link and Delink Process. 
        /// </summary>
        /// <param name="oDsInput"> 
        /// Parameter type: DataSet 
        /// 
        /// NOTES ON ACCESSING THE INPUT PARAMETERS: 
        ///- Table INPUT_MAIN 
        ///-- Required Columns: 
        ///--- ORDER_ID -- project order id
        ///    
        ///-Tables BOOKINGCODE_DISCIPLINE_LINK 
        /// -- Required Columns: 
        ///--- BOOKING_CODE_ID -- bookingcode id
        ///--- ORIGIN_ID -- linked origin id
        ///</param> 
        /// <returns>  
        /// Return type: ReturnCode 
        /// Enumerator.ReturnCode.SUCCESS - Successful 
        /// Enumerator.ReturnCode.FAILURE - Failure  
        /// ALL errors get returned to the calling function within the passed in BaseClasses.MessageCollection object. 
        /// A ReturnCode of BaseClasses.Enumerators.ReturnCode.SUCCESS indicates success, otherwise failure. 
        ///</returns>
        private CEnumerator.ReturnCode ValidateManageTimeSheetBookingCodeLink(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            // Starts as FAILURE and is only switched to SUCCESS at the very end, so every early
            // return and the catch path hand back FAILURE.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.FAILURE;
            List<string> oMsgParams = null;
            List<string> oSQLParameters = null;
            List<string> oSQLs = null;
            string sExistBookingCodeId = string.Empty;
            string sLinkOriginId = string.Empty;
            string sDelinkOriginId = string.Empty;
            int iOrderNo = -1;
            // Shared failure flag: a rule violation records its message and sets this to false
            // instead of returning, so one call reports every violated rule at once; only
            // data-access problems return immediately.
            bool bResultData = true;
            DataSet oDsSource = null;

            string sExistBookingCodeIdLink = string.Empty;
            string sOriginIdLink = string.Empty;
            string sGropuCodeLink = string.Empty;
            string sExistBookingCodeIdAct = string.Empty;
            string sOriginIdAct = string.Empty;
            string sActivityIdAct = string.Empty;
            List<int> iLiBKDescId = null;
            string lsBookingCodeOriginIds = string.Empty;
            List<int> iLiActivityIdLink = new List<int>();
            List<int> iLiActivityIdDelink = new List<int>();
            List<int> iLiActivityIdLinkVal = new List<int>();
            int iBookingCodeId = -1;
            int iOriginId = -1;
            List<int> iGroupCodeLink = new List<int>();
            List<int> iGroupCodeDelink = new List<int>();
            List<int> iGroupCodeLinkVal = new List<int>();

            try
            {
                // Paired with the CLASS_METHOD_END call in the finally block, so the end trigger
                // fires on every exit path, including early returns.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.CLASS_METHOD);
                // Rejects the whole request before any database work when the DataSet is null, has
                // fewer than seven tables, lacks an INPUT_MAIN row, or its ORDER_ID does not parse
                // as an int; a DBNull ORDER_ID becomes an empty string and fails the parse.
                if (oDsInput == null || oDsInput.Tables.Count < 7 || oDsInput.Tables.Contains("INPUT_MAIN") == false
    || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || (int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iOrderNo) == false))
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, CEnumerator.MsgId.INPUT_INVALID));
                }
                // The separate data validator is expected to have added its own messages, so this
                // method returns FAILURE without adding one.
                if (ValidateDataValidateManageTimeSheetBookingCodeLink(oDsInput) == CEnumerator.ReturnCode.FAILURE)
                {
                    return eReturnCode;
                }
                oDBManager = new CDBManager(ref moBaton);

                DataSet oDSOrderNoResult = new DataSet();
                // The parsed order number is passed back as a string parameter with an EQUALS
                // operator; a row count below one means no matching order and ends validation with
                // NO_ORDER_FOUND.
                CSQLManager.MakeParm(ref oDSOrderNoResult, "ORDER_ID", CEnumerator.DBManager.DataTypes.STRING_TYPE, iOrderNo.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                if (oDBManager.GetRowCount("ORDER_MASTER", "ORDER_ID", oDSOrderNoResult) < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, CEnumerator.MsgId.NO_ORDER_FOUND));
                    return eReturnCode;
                }

                CSecurity securityObject = new CSecurity(ref moBaton);
                // Any result other than Default ends the method with FAILURE, and this method adds
                // no message of its own for that case.
                if (securityObject.CheckSecurity<CEnumerator.Project.Security>(CEnumerator.Objects.PROJECT, iOrderNo, CEnumerator.Project.Security.EDIT, moBaton.msLoginName) != CEnumerator.SecurityAccess.Default)
                {
                    return eReturnCode;
                }
                // Discipline link section; it runs only when the table exists and has rows, and
                // the delink table it reads below is only looked at from inside this block.
                if (oDsInput.Tables.Contains("BOOKINGCODE_DISCIPLINE_LINK") && oDsInput.Tables["BOOKINGCODE_DISCIPLINE_LINK"].Rows.Count > 0)
                { 
                    // Builds a "BOOKING_CODE_ID-ORIGIN_ID" key per row; rows (5,10), (5,11),
                    // (5,10) give two distinct keys against three rows, so the duplicate message
                    // is added. Field<int> throws on a DBNull or missing column, which the catch
                    // block reports as INTERNAL_ERROR.
                    if (oDsInput.Tables["BOOKINGCODE_DISCIPLINE_LINK"].AsEnumerable().Select(x => x.Field<int>("BOOKING_CODE_ID") + "-" + x.Field<int>("ORIGIN_ID")).Distinct().ToList().Count != oDsInput.Tables["BOOKINGCODE_DISCIPLINE_LINK"].Rows.Count)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, CEnumerator.MsgId.PROJECT_RESOURCE_TYPE_LINK_NOT_DUPLICATE));
                        bResultData = false;
                    }

                    // Comma-separated distinct id lists become the text parameters of the queries
                    // below; rows (5,10), (6,10) give "5,6" and "10".
                    sExistBookingCodeId = string.Join(",", oDsInput.Tables["BOOKINGCODE_DISCIPLINE_LINK"].AsEnumerable().Select(x => x.Field<int>("BOOKING_CODE_ID")).Distinct().ToList());

                    sLinkOriginId = string.Join(",", oDsInput.Tables["BOOKINGCODE_DISCIPLINE_LINK"].AsEnumerable().Select(x => x.Field<int>("ORIGIN_ID")).Distinct().ToList());


                    if (oDsInput.Tables.Contains("BOOKINGCODE_DISCIPLINE_DELINK") && oDsInput.Tables["BOOKINGCODE_DISCIPLINE_DELINK"].Rows.Count > 0)
                    {
                        // Delink rows are identified by the BOOKING_CODE_ORIGIN_ID column rather
                        // than by the booking-code/origin pair used in the link table.
                        sDelinkOriginId = string.Join(",", oDsInput.Tables["BOOKINGCODE_DISCIPLINE_DELINK"].AsEnumerable().Select(x => x.Field<int>("BOOKING_CODE_ORIGIN_ID")).Distinct().ToList());
                    }

                    oSQLParameters = new List<string>();
                    oSQLs = new List<string>();
                    // Query order matters: results are read back by table position, so the
                    // booking-code count must be result 0, the origin count result 1 and the
                    // combination data result 2.
                    oSQLParameters.Add(sExistBookingCodeId);
                    oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, CEnumerator.SQLId.GET_LINK_VALIDATION_LOGS_BY_ORDER_NO, oSQLParameters));

                    oSQLParameters = new List<string>();
                    oSQLParameters.Add(sLinkOriginId);
                    oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, CEnumerator.SQLId.GET_LINK_VALIDATION_LOGS_BY_LINK_ORDER_NO, oSQLParameters));


                    oSQLParameters = new List<string>();
                    oSQLParameters.Add(sExistBookingCodeId);
                    oSQLParameters.Add(sLinkOriginId);
                    // When no delink rows were given, "-1" is passed as the third parameter so the
                    // combination query always receives three values.
                    if (sDelinkOriginId.Length > 0)
                    {
                        oSQLParameters.Add(sDelinkOriginId);
                    }
                    else
                    {
                        oSQLParameters.Add("-1");
                    }
                    oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, CEnumerator.SQLId.GET_LINK_VALIDATION_COM_CHECK_DATA_RESULT, oSQLParameters));


                    oDsSource = new DataSet();
                    oDsSource = oDBManager.GetData(oSQLs, false);
                    // Result 2 may be empty, but results 0 and 1 must each return a row, since
                    // their CNT values are read directly below; otherwise the method returns
                    // FAILURE with DATA_INVALID.
                    if (oDsSource == null || oDsSource.Tables.Count < 3 || oDsSource.Tables[0].Rows.Count < 1 || oDsSource.Tables[1].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_DATALINK, CEnumerator.MsgId.DATA_INVALID));
                        return eReturnCode;
                    }

                    // Compares the number of distinct input booking codes with CNT as strings;
                    // input codes 5 and 6 give "2", so a CNT of 1 means one code was not found and
                    // BOOKING_CODE_NOT_EXISTS is recorded.
                    if (oDsInput.Tables["BOOKINGCODE_DISCIPLINE_LINK"].AsEnumerable().Select(x => x.Field<int>("BOOKING_CODE_ID")).Distinct().ToList().Count().ToString() != oDsSource.Tables[0].Rows[0]["CNT"].ToString())
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, CEnumerator.MsgId.BOOKING_CODE_NOT_EXISTS));
                        bResultData = false;
                    }

                    // Same count comparison for distinct ORIGIN_ID values against the second
                    // query's CNT, reported as PROJECT_RESOURCE_TYPE_LINK_INCORRECT.
                    if (oDsInput.Tables["BOOKINGCODE_DISCIPLINE_LINK"].AsEnumerable().Select(x => x.Field<int>("ORIGIN_ID")).Distinct().ToList().Count().ToString() != oDsSource.Tables[1].Rows[0]["CNT"].ToString())
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, CEnumerator.MsgId.PROJECT_RESOURCE_TYPE_LINK_INCORRECT));
                        bResultData = false;
                    }

                    if (oDsSource.Tables[2].Rows.Count > 0)
                    {
                        List<string> oExistLink = oDsInput.Tables["BOOKINGCODE_DISCIPLINE_LINK"].AsEnumerable().Select(x => x.Field<int>("BOOKING_CODE_ID") + "-" + x.Field<int>("ORIGIN_ID")).Distinct().ToList();
                        // Keeps the COM values of the third result that equal an input
                        // "booking-origin" key; with input key "5-10", a COM row "5-10" is a match
                        // and records PROJECT_RESOURCE_TYPE_EXIST_DELINK.
                        List<string> oExistDelink = oDsSource.Tables[2].AsEnumerable().Where(x => oExistLink.Contains(x.Field<string>("COM"))).Select(x => x.Field<string>("COM")).ToList();
                        if (oExistDelink.Count > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, CEnumerator.MsgId.PROJECT_RESOURCE_TYPE_EXIST_DELINK));
                            bResultData = false;
                        }


                    }

                }

                // Activity link section; it is independent of the discipline section and reuses
                // oSQLs and oDsSource, so earlier results are no longer available after this
                // point.
                if (oDsInput.Tables.Contains("BOOKINGCODE_ACTIVITY_LINK") && oDsInput.Tables["BOOKINGCODE_ACTIVITY_LINK"].Rows.Count > 0)
                {
                    iLiActivityIdLinkVal = new List<int>();
                    // Duplicates here are judged on the triple booking code, origin and activity,
                    // so the same activity under two different origins is allowed.
                    if (oDsInput.Tables["BOOKINGCODE_ACTIVITY_LINK"].AsEnumerable().Select(x => x.Field<int>("BOOKING_CODE_ID") + "-" + x.Field<int>("ORIGIN_ID") + "-" + x.Field<int>("ACTIVITY_ID")).Distinct().ToList().Count != oDsInput.Tables["BOOKINGCODE_ACTIVITY_LINK"].Rows.Count)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, CEnumerator.MsgId.PROJECT_ACTIVITY_LINK_NOT_DUPLICATE));
                        bResultData = false;
                    }
                    // Unlike the other lists, this one is not made distinct before joining, so
                    // repeated activity ids appear more than once in the query parameter.
                    int[] iActivityIds = oDsInput.Tables["BOOKINGCODE_ACTIVITY_LINK"].AsEnumerable().Select(row => row.Field<int>("ACTIVITY_ID")).ToArray();

                    sActivityIdAct = string.Join(",", iActivityIds);
                    sExistBookingCodeIdAct = string.Join(",", oDsInput.Tables["BOOKINGCODE_ACTIVITY_LINK"].AsEnumerable().Select(x => x.Field<int>("BOOKING_CODE_ID")).Distinct().ToList());
                    sOriginIdAct = string.Join(",", oDsInput.Tables["BOOKINGCODE_ACTIVITY_LINK"].AsEnumerable().Select(x => x.Field<int>("ORIGIN_ID")).Distinct().ToList());

                    oSQLParameters = new List<string>();
                    oSQLs = new List<string>();
                    oSQLParameters.Add(sActivityIdAct);
                    // Result order is activity count first, then booking-code count, then origin
                    // count, matching the table indices read below.
                    oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_PLAN, CEnumerator.SQLId.GET_ACTIVITY_BY_ID, oSQLParameters));


                    oSQLParameters = new List<string>();
                    oSQLParameters.Add(sExistBookingCodeIdAct);
                    oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, CEnumerator.SQLId.GET_LINK_VALIDATION_LOGS_BY_ORDER_NO, oSQLParameters));

                    oSQLParameters = new List<string>();
                    oSQLParameters.Add(sOriginIdAct);
                    oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, CEnumerator.SQLId.GET_LINK_VALIDATION_LOGS_BY_LINK_ORDER_NO, oSQLParameters));

                    oDsSource = new DataSet();
                    oDsSource = oDBManager.GetData(oSQLs, false);
                    // Unlike the discipline section, all three results must return a row here,
                    // since each one's first row is read below.
                    if (oDsSource == null || oDsSource.Tables.Count < 3 || oDsSource.Tables[0].Rows.Count < 1 || oDsSource.Tables[1].Rows.Count < 1 || oDsSource.Tables[2].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_DATALINK, CEnumerator.MsgId.DATA_INVALID));
                        return eReturnCode;
                    }


                    if (oDsSource.Tables[0].Rows.Count > 0)
                    {
                        // The activity query's count comes from a column named COUNT, while the
                        // two other queries use CNT; the comparison uses the distinct activity ids
                        // even though the query parameter was not de-duplicated.
                        if (oDsInput.Tables["BOOKINGCODE_ACTIVITY_LINK"].AsEnumerable().Select(row => row.Field<int>("ACTIVITY_ID")).Distinct().ToArray().Length.ToString() != oDsSource.Tables[0].Rows[0]["COUNT"].ToString())
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, CEnumerator.MsgId.PROJECT_ACTIVITY_NOT_EXISTS));
                            bResultData = false;

                        }
                    }

                    if (oDsInput.Tables["BOOKINGCODE_ACTIVITY_LINK"].AsEnumerable().Select(x => x.Field<int>("BOOKING_CODE_ID")).Distinct().ToList().Count().ToString() != oDsSource.Tables[1].Rows[0]["CNT"].ToString())
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, CEnumerator.MsgId.BOOKING_CODE_NOT_EXISTS));
                        bResultData = false;
                    }

                    // Origins are checked against result 2 here because the activity lookup took
                    // position 0.
                    if (oDsInput.Tables["BOOKINGCODE_ACTIVITY_LINK"].AsEnumerable().Select(x => x.Field<int>("ORIGIN_ID")).Distinct().ToList().Count().ToString() != oDsSource.Tables[2].Rows[0]["CNT"].ToString())
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, CEnumerator.MsgId.PROJECT_RESOURCE_TYPE_LINK_INCORRECT));
                        bResultData = false;
                    }

                }

                // Role link section, following the same pattern: duplicate check on booking code,
                // origin and group code, then existence counts from three batched queries.
                if (oDsInput.Tables.Contains("BOOKINGCODE_ROLE_LINK") && oDsInput.Tables["BOOKINGCODE_ROLE_LINK"].Rows.Count > 0)
                {
                    iGroupCodeLinkVal = new List<int>();
                    if (oDsInput.Tables["BOOKINGCODE_ROLE_LINK"].AsEnumerable().Select(x => x.Field<int>("BOOKING_CODE_ID") + "-" + x.Field<int>("ORIGIN_ID") + "-" + x.Field<int>("GROUP_CODE")).Distinct().ToList().Count != oDsInput.Tables["BOOKINGCODE_ROLE_LINK"].Rows.Count)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, CEnumerator.MsgId.PROJECT_ROLE_LINK_NOT_DUPLICATE));
                        bResultData = false;
                    }
                    // The distinct group codes are kept in iGroupCodeLink so their count can be
                    // compared with the role query's CNT below; the variable is reused for other
                    // data in the role delink section.
                    iGroupCodeLink = oDsInput.Tables["BOOKINGCODE_ROLE_LINK"].AsEnumerable().Select(x => x.Field<int>("GROUP_CODE")).Distinct().ToList();

                    sGropuCodeLink = string.Join(",", iGroupCodeLink);
                    sExistBookingCodeIdLink = string.Join(",", oDsInput.Tables["BOOKINGCODE_ROLE_LINK"].AsEnumerable().Select(x => x.Field<int>("BOOKING_CODE_ID")).Distinct().ToList());
                    sOriginIdLink = string.Join(",", oDsInput.Tables["BOOKINGCODE_ROLE_LINK"].AsEnumerable().Select(x => x.Field<int>("ORIGIN_ID")).Distinct().ToList());

                    oSQLParameters = new List<string>();
                    oSQLs = new List<string>();
                    oSQLParameters.Add(sGropuCodeLink);
                    // Results come back as role count (0), booking-code count (1) and origin count
                    // (2), the order the checks below rely on.
                    oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, CEnumerator.SQLId.GET_PROJECT_ROLE_BY_ID, oSQLParameters));


                    oSQLParameters = new List<string>();
                    oSQLParameters.Add(sExistBookingCodeIdLink);
                    oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, CEnumerator.SQLId.GET_LINK_VALIDATION_LOGS_BY_ORDER_NO, oSQLParameters));

                    oSQLParameters = new List<string>();
                    oSQLParameters.Add(sOriginIdLink);
                    oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, CEnumerator.SQLId.GET_LINK_VALIDATION_LOGS_BY_LINK_ORDER_NO, oSQLParameters));

                    oDsSource = new DataSet();
                    oDsSource = oDBManager.GetData(oSQLs, false);
                    if (oDsSource == null || oDsSource.Tables.Count < 3 || oDsSource.Tables[0].Rows.Count < 1 || oDsSource.Tables[1].Rows.Count < 1 || oDsSource.Tables[2].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_DATALINK, CEnumerator.MsgId.DATA_INVALID));
                        return eReturnCode;
                    }


                    // Input group codes 3, 4 and 4 give a distinct count of "2", so the role query
                    // must report CNT 2 or PROJECT_ROLE_BY_ID_NOT_EXISTS is recorded.
                    if (iGroupCodeLink.Count().ToString() != oDsSource.Tables[0].Rows[0]["CNT"].ToString())
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, CEnumerator.MsgId.PROJECT_ROLE_BY_ID_NOT_EXISTS));
                        bResultData = false;
                    }

                    if (oDsInput.Tables["BOOKINGCODE_ROLE_LINK"].AsEnumerable().Select(x => x.Field<int>("BOOKING_CODE_ID")).Distinct().ToList().Count().ToString() != oDsSource.Tables[1].Rows[0]["CNT"].ToString())
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, CEnumerator.MsgId.BOOKING_CODE_NOT_EXISTS));
                        bResultData = false;
                    }

                    if (oDsInput.Tables["BOOKINGCODE_ROLE_LINK"].AsEnumerable().Select(x => x.Field<int>("ORIGIN_ID")).Distinct().ToList().Count().ToString() != oDsSource.Tables[2].Rows[0]["CNT"].ToString())
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, CEnumerator.MsgId.PROJECT_RESOURCE_TYPE_LINK_INCORRECT));
                        bResultData = false;
                    }

                }

                // Role delink section: it blocks a delink that would strip every role currently
                // linked to a booking-code/origin pair, unless the same request also links roles
                // to that pair.
                if (oDsInput.Tables.Contains("BOOKINGCODE_ROLE_DELINK") && oDsInput.Tables["BOOKINGCODE_ROLE_DELINK"].Rows.Count > 0)
                {
                    iLiBKDescId = new List<int>();
                    iLiBKDescId = oDsInput.Tables["BOOKINGCODE_ROLE_DELINK"].AsEnumerable().Select(x => x.Field<int>("BOOKING_CODE_ORIGIN_ID")).Distinct().ToList();
                    lsBookingCodeOriginIds = string.Join(",", iLiBKDescId);

                    oSQLParameters = new List<string>();
                    oSQLs = new List<string>();
                    oSQLParameters.Add(lsBookingCodeOriginIds);
                    // A single query fetches the currently stored role links for all requested
                    // BOOKING_CODE_ORIGIN_ID values, with their ORIGIN_ID, BOOKING_CODE_ID and
                    // GROUP_CODE columns.
                    oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, CEnumerator.SQLId.GET_LINK_VALIDATION_LOGS_BY_LINK_BK_ID, oSQLParameters));

                    oDsSource = new DataSet();
                    oDsSource = oDBManager.GetData(oSQLs, false);
                    // Only the presence of a result table is required; an empty table means
                    // nothing is currently linked, and the per-id checks are skipped.
                    if (oDsSource == null || oDsSource.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_DATALINK, CEnumerator.MsgId.DATA_INVALID));
                        return eReturnCode;
                    }

                    if (oDsSource.Tables[0].Rows.Count > 0)
                    {
                        // Each requested BOOKING_CODE_ORIGIN_ID is checked separately, comparing
                        // the group codes asked for removal with the ones currently stored for
                        // that id.
                        for (int i = 0; i < iLiBKDescId.Count; i++)
                        {
                            iGroupCodeDelink = new List<int>();
                            iGroupCodeDelink = oDsInput.Tables["BOOKINGCODE_ROLE_DELINK"].AsEnumerable().Where(x => x.Field<int>("BOOKING_CODE_ORIGIN_ID") == iLiBKDescId[i]).Select(x => x.Field<int>("GROUP_CODE")).Distinct().ToList();
                            iGroupCodeLink = new List<int>();
                            iGroupCodeLink = oDsSource.Tables[0].AsEnumerable().Where(x => x.Field<int>("BOOKING_CODE_ORIGIN_ID") == iLiBKDescId[i]).Select(x => x.Field<int>("GROUP_CODE")).Distinct().ToList();

                            if (iGroupCodeLink.Count > 0)
                            {
                                // The booking code and origin for the id are taken from the first
                                // stored row, so that new role links for the same pair can be
                                // found in the link input.
                                DataRow[] drDelink = oDsSource.Tables[0].Select("BOOKING_CODE_ORIGIN_ID =" + iLiBKDescId[i]);
                                int.TryParse(drDelink[0]["ORIGIN_ID"].ToString(), out iOriginId);
                                int.TryParse(drDelink[0]["BOOKING_CODE_ID"].ToString(), out iBookingCodeId);
                                iGroupCodeLinkVal = new List<int>();
                                // The link table is optional, so when it is absent
                                // iGroupCodeLinkVal stays empty and counts as no replacement
                                // roles.
                                if (oDsInput.Tables.Contains("BOOKINGCODE_ROLE_LINK") && oDsInput.Tables["BOOKINGCODE_ROLE_LINK"].Rows.Count > 0)
                                {
                                    iGroupCodeLinkVal = oDsInput.Tables["BOOKINGCODE_ROLE_LINK"].AsEnumerable().Where(x => x.Field<int>("ORIGIN_ID") == iOriginId && x.Field<int>("BOOKING_CODE_ID") == iBookingCodeId).Select(x => x.Field<int>("GROUP_CODE")).Distinct().ToList();
                                }
                                // Stored groups {3,4} with delink {3,4} and no link rows for the
                                // pair give an intersection of 2, equal to the stored count, so
                                // the delink is rejected; delinking only {3} gives 1, and a new
                                // link row for the pair also lets it through.
                                if (iGroupCodeDelink.Count > 0 && iGroupCodeLink.Count > 0 && iGroupCodeLinkVal.Count == 0 && iGroupCodeLink.Intersect(iGroupCodeDelink).ToList().Count == iGroupCodeLink.Count)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, CEnumerator.MsgId.PROJECT_ROLE_LINK_DELINK_VALIDATION));
                                    bResultData = false;
                                }
                            }
                        }
                    }
                }

                // Activity delink section, with the same rule as the role delink: a request must
                // not remove every activity currently linked to a booking-code/origin pair unless
                // it also links new activities to it.
                if (oDsInput.Tables.Contains("BOOKINGCODE_ACTIVITY_DELINK") && oDsInput.Tables["BOOKINGCODE_ACTIVITY_DELINK"].Rows.Count > 0)
                {
                    iLiBKDescId = new List<int>();
                    iLiBKDescId = oDsInput.Tables["BOOKINGCODE_ACTIVITY_DELINK"].AsEnumerable().Select(x => x.Field<int>("BOOKING_CODE_ORIGIN_ID")).Distinct().ToList();
                    lsBookingCodeOriginIds = string.Join(",", iLiBKDescId);

                    oSQLParameters = new List<string>();
                    oSQLs = new List<string>();
                    oSQLParameters.Add(lsBookingCodeOriginIds);
                    // This query returns the stored activity links with ORIGIN_ID, BOOKING_CODE_ID
                    // and ACTIVITY_ID columns for each requested BOOKING_CODE_ORIGIN_ID.
                    oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, CEnumerator.SQLId.GET_LINK_VALIDATION_LOGS_BY_LINK_BK_ACT_ID, oSQLParameters));

                    oDsSource = new DataSet();
                    oDsSource = oDBManager.GetData(oSQLs, false);
                    if (oDsSource == null || oDsSource.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_DATALINK, CEnumerator.MsgId.DATA_INVALID));
                        return eReturnCode;
                    }

                    if (oDsSource.Tables[0].Rows.Count > 0)
                    {
                        for (int i = 0; i < iLiBKDescId.Count; i++)
                        {
                            iLiActivityIdDelink = new List<int>();
                            iLiActivityIdDelink = oDsInput.Tables["BOOKINGCODE_ACTIVITY_DELINK"].AsEnumerable().Where(x => x.Field<int>("BOOKING_CODE_ORIGIN_ID") == iLiBKDescId[i]).Select(x => x.Field<int>("ACTIVITY_ID")).Distinct().ToList();
                            iLiActivityIdLink = new List<int>();
                            iLiActivityIdLink = oDsSource.Tables[0].AsEnumerable().Where(x => x.Field<int>("BOOKING_CODE_ORIGIN_ID") == iLiBKDescId[i]).Select(x => x.Field<int>("ACTIVITY_ID")).Distinct().ToList();
                            if (iLiActivityIdLink.Count > 0)
                            {
                                // The first stored row gives the booking code and origin used to
                                // look up new activity links for the same pair in the link input.
                                DataRow[] drDelink = oDsSource.Tables[0].Select("BOOKING_CODE_ORIGIN_ID =" + iLiBKDescId[i]);
                                int.TryParse(drDelink[0]["ORIGIN_ID"].ToString(), out iOriginId);
                                int.TryParse(drDelink[0]["BOOKING_CODE_ID"].ToString(), out iBookingCodeId);


                                iLiActivityIdLinkVal = new List<int>();
                                if (oDsInput.Tables.Contains("BOOKINGCODE_ACTIVITY_LINK") && oDsInput.Tables["BOOKINGCODE_ACTIVITY_LINK"].Rows.Count > 0)
                                {
                                    iLiActivityIdLinkVal = oDsInput.Tables["BOOKINGCODE_ACTIVITY_LINK"].AsEnumerable().Where(x => x.Field<int>("ORIGIN_ID") == iOriginId && x.Field<int>("BOOKING_CODE_ID") == iBookingCodeId).Select(x => x.Field<int>("ACTIVITY_ID")).Distinct().ToList();
                                }
                                // Stored activities {7,8} with delink {7,8} and no new activity
                                // link for the pair give an intersection count of 2, equal to the
                                // stored count, so the message is added; any kept or newly linked
                                // activity avoids it.
                                if (iLiActivityIdDelink.Count > 0 && iLiActivityIdLink.Count > 0 && iLiActivityIdLinkVal.Count == 0 && iLiActivityIdLink.Intersect(iLiActivityIdDelink).ToList().Count == iLiActivityIdLink.Count)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, CEnumerator.MsgId.PROJECT_ACITVITY_LINK_DELINK_VALIDATION));
                                    bResultData = false;

                                }

                            }


                        }
                    }

                }
                // Reached only when no early return happened; any rule violation recorded above
                // leaves the result as FAILURE while all of its messages remain in
                // moBaton.Messages.
                if (bResultData)
                {
                    eReturnCode = CEnumerator.ReturnCode.SUCCESS;
                }

            }
            catch (Exception oExp)
            {
                // Any exception, including a cast or missing-column error from the DataRow reads,
                // is turned into an INTERNAL_ERROR message carrying the exception text, and the
                // method returns the default FAILURE.
                oMsgParams = new List<string>();
                oMsgParams.Add(oExp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, CEnumerator.MsgId.INTERNAL_ERROR, oMsgParams));
            }
            finally
            {
                // Runs on every exit path, so the end diagnosis always matches the start logged at
                // the top, and the local references are released before the method returns.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.CLASS_METHOD_END);
                oDiagnostics = null;
                oDBManager = null;
                oMsgParams = null;
                oSQLParameters = null;
                oSQLs = null;
                oDsSource = null;

            }

            return eReturnCode;
        }

    }
}
