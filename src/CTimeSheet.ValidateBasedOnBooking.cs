/*
 * Checks one time-log entry against the resource or group bookings of an order, a WBS task or
 * both. It returns Sucess or Error and queues user-facing messages on moBaton. Project settings
 * are read first; they decide whether any check runs and at which level. A cascade of lookups then
 * finds the most specific booking, from discipline plus activity down to a general booking, and
 * turns it into SQL condition fragments. When nothing matches, a count query and a project flag
 * decide whether to reject. When resource-booking validation is on, a capacity query's IS_VALID
 * column gives the final verdict.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Linq.Expressions;
using System.Security.Principal;
using System.DirectoryServices;
using System.Security.Cryptography.X509Certificates;
using System.Data.OleDb;

using Wrench_FileManager;
using Wrench_SQLBank;
using Wrench_Radar;
using Wrench_MessageBank;
using Wrench_DataContract;
using Wrench_Shared;
using Wrench_Utilities;

using Newtonsoft.Json;

namespace PelvaNix
{
    public partial class CTimeSheet
    {
        /// <summary>
        /// The arguments become SQL criteria. iOrderId keys order-level lookups and iTaskId keys
        /// task-level ones. sResourceId and dtTlDate pick the booking, while sDeciplnCode and
        /// iActivity narrow it. iTLid, dDuration and iBTActId go only to the final capacity query,
        /// and sTlUser only to the no-booking count query. Each rejection adds exactly one message
        /// to moBaton.Messages before Error is returned. Callers therefore read the reason from the
        /// messages, not from the return code.
        /// </summary>
        public CEnumerator.ReturnCode ValidateBasedOnBooking(int iOrderId, CEnumerator.Project.TimeBookingMode eTimeBookingMode,string sResourceId, int iTLid, int iBTActId, decimal dDuration, string sDeciplnCode, int iTaskId, int iActivity, DateTime dtTlDate, string sTlUser)
        {

            // The diagnostics object is opened here and closed in the finally block with the
            // Finallly trigger. Because finally also runs after each return inside the try, the
            // two calls pair up on every path, including the settings shortcut and each rejection.
            CDiagnostics oDgn = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            // eRc is set to Sucess only as the last statement of the try. So every "return eRc"
            // inside the branches reports Error. The only early success is the settings shortcut,
            // which returns Sucess directly instead of through eRc.
            CEnumerator.ReturnCode eRc = CEnumerator.ReturnCode.Error;
            List<string> oReplacements, oCriteria;
            List<string> oOptionalFilters;
            DataSet oDataSet = null;
            // The three project flags default to 0, which every test below treats as off. iRId is
            // the out target of every booking lookup's TryParse. A lookup that returns a row
            // overwrites it, with 0 if the id does not parse. A lookup that returns no row leaves
            // the earlier value in place. Whatever iRId holds at the end goes to the capacity
            // query.
            int iValidateRB =  0, iBlockTLTimeExceedBkdManHours =0,iRId = 0;
            int iTimeBookingLevel = 0 ;
            string sDate = string.Empty;
            // Holds BLOCK_TIMESHEET_WITHOUT_RES_BOOKING from the second settings table. When no
            // booking matches, a value of exactly 1 turns a mapped user into a rejection.
            int iValidateUserInWRB = 0;
            // Filled only by the no-booking count query. Any branch reaches that query at most
            // once, because the booking mode can equal only one of Resource or Group.
            int iCountNonMileStTLs = 0;
            try
            {
                oDgn.WrenchDiagnosis();
                // The database manager is built on the same moBaton as the diagnostics. It is used
                // for every query below, from the settings batch to the capacity checks.
                oDBManager = new CDBManager(ref moBaton);

                // A non-positive order id is rejected by throwing. The throw is caught by this
                // method's own catch block. The caller therefore gets Error plus an
                // ErrChkTimeSheet message carrying this order-id message's text, never the
                // exception itself.
                if (iOrderId <= 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.PProjectIdCodeCTimeSheetChkTimeSheetEntryData));
                }

                oDataSet = new System.Data.DataSet();
                oCriteria = new List<string>();
                oOptionalFilters = new List<string>();
                oCriteria.Add(iOrderId.ToString());
                // Both settings queries use only the order id as criterion and are sent together
                // in one GetData call. The reads below expect the first table to answer the
                // GetProjectInfo query and the second to answer the DM660 query, matching the
                // order in which they were added. Each FilterFields call receives exactly the
                // column names that are read from its table afterwards.
                oOptionalFilters.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Project, (int)CEnumerator.Project.ProjectCodes.GetProjectInfo, oCriteria), "TIME_BOOKING_LEVEL,VALIDATE_RESOURCE_BOOKING,BLOCK_TIMELOG_EXCEED_BOOKED_MAN_HOURS"));
                oOptionalFilters.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Project, (int)CEnumerator.QueryCode.DM660_IsEntityPINValidationReqd, oCriteria), "BLOCK_TIMESHEET_WITHOUT_RES_BOOKING"));
                oDataSet = oDBManager.GetData(oOptionalFilters, false);

                // When the settings come back empty, all three flags keep their 0 defaults. A NULL
                // or non-numeric column makes int.TryParse store 0. A TIME_BOOKING_LEVEL of 0,
                // whether read or defaulted, selects the order-level branch.
                if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                {
                    int.TryParse( oDataSet.Tables[0].Rows[0]["VALIDATE_RESOURCE_BOOKING"].ToString(), out iValidateRB);
                    int.TryParse(oDataSet.Tables[0].Rows[0]["BLOCK_TIMELOG_EXCEED_BOOKED_MAN_HOURS"].ToString(), out iBlockTLTimeExceedBkdManHours);
                    int.TryParse(oDataSet.Tables[0].Rows[0]["TIME_BOOKING_LEVEL"].ToString(), out iTimeBookingLevel);
                }
                // The second table has its own guard. The first table can have a row while the
                // second is missing or empty; the blocking flag then stays 0.
                if (oDataSet != null && oDataSet.Tables.Count > 1 && oDataSet.Tables[1].Rows.Count > 0)
                {
                    // Only this flag comes from the second settings query. Of the flags, only it
                    // and BLOCK_TIMELOG_EXCEED_BOOKED_MAN_HOURS decide the shortcut below.
                    int.TryParse(oDataSet.Tables[1].Rows[0]["BLOCK_TIMESHEET_WITHOUT_RES_BOOKING"].ToString(), out iValidateUserInWRB);
                }


                // Nothing is checked unless at least one blocking flag is exactly 1.
                // VALIDATE_RESOURCE_BOOKING is not consulted here. Example:
                // BLOCK_TIMELOG_EXCEED_BOOKED_MAN_HOURS 0 with BLOCK_TIMESHEET_WITHOUT_RES_BOOKING
                // 2 returns Sucess at once, even with VALIDATE_RESOURCE_BOOKING 1. Only after this
                // gate do the booking lookups and capacity checks run.
                if (iBlockTLTimeExceedBkdManHours !=1 && iValidateUserInWRB !=1)
                {
                    return CEnumerator.ReturnCode.Sucess;
                }

                // The log date is formatted with the invariant culture: four-digit year, month and
                // day separated by slashes, then a 24-hour time to the minute. Seconds are
                // dropped. The text stays the same whatever the server culture, and this one
                // string is the date criterion for every booking lookup below.
                sDate = dtTlDate.ToString("yyyy/MM/dd HH:mm", System.Globalization.CultureInfo.InvariantCulture);
                oReplacements = new List<string>();

                // TIME_BOOKING_LEVEL picks the branch: 0 for order bookings, 1 for WBS task
                // bookings, 2 for task bookings with order bookings as fallback. Any other value
                // matches no branch and reaches the Sucess assignment without a check. Likewise, a
                // booking mode other than Resource or Group skips every block inside a level.
                if (iTimeBookingLevel == 0)//0,ORDER LEVEL AND 1 FOR WBS LEVEL
                {
                    // ORDER RESOURCE BOOKING
                    if (eTimeBookingMode == CEnumerator.Project.TimeBookingMode.Resource)
                    {

                        // Order resource booking search, in four tiers from most to least
                        // specific. Each tier runs only while sDisciplineCodeCondn is still empty.
                        // The tiers are discipline plus activity, discipline alone, activity
                        // alone, then any booking of the resource. The first tier that returns a
                        // positive ORDER_RESOURCE_BOOKING_ID fixes iRId and a pair of fragments.
                        // One fragment targets the booking alias ORB and one the time-log alias
                        // TTL; both are later spliced into the capacity query.
                        DataSet oBookingDCheckTaskIdDS = new DataSet();
                        string sDisciplineCodeCondn = string.Empty;
                        string sDisciplineCodeCondnTL = string.Empty;
                        // Tier one needs a non-empty discipline code and a positive activity.
                        // sDeciplnCode must not be null, since its Length is read here. A null
                        // raises an exception, and the catch block turns it into the
                        // ErrChkTimeSheet message.
                        if (sDeciplnCode.Length > 0 && iActivity > 0)//if any wbsTask id or taskno or activity id found 
                        {
                            oCriteria = new List<string>();
                            oBookingDCheckTaskIdDS = new DataSet();
                            oCriteria.Add(iOrderId.ToString());
                            oCriteria.Add(sResourceId);
                            oCriteria.Add(sDeciplnCode);
                            oCriteria.Add(iActivity.ToString());
                            oCriteria.Add(sDate);
                            // The criteria are positional: order, resource, discipline, activity,
                            // date. A match needs a returned row whose ORDER_RESOURCE_BOOKING_ID
                            // parses to a value above 0. A row with an unparseable id still sets
                            // iRId to 0 and counts as no match, so the next tier runs.
                            oBookingDCheckTaskIdDS = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ErrOrderResBookingIdString, oCriteria), false);
                            if (oBookingDCheckTaskIdDS != null && oBookingDCheckTaskIdDS.Tables.Count > 0 && oBookingDCheckTaskIdDS.Tables[0].Rows.Count > 0 && int.TryParse(oBookingDCheckTaskIdDS.Tables[0].Rows[0]["ORDER_RESOURCE_BOOKING_ID"].ToString(), out iRId) && iRId > 0)
                            {
                                // The discipline code is placed between two copies of the
                                // *_NCS_SINGLE_QUOTES_* token, the first prefixed with N. The same
                                // test is built once for each alias. Example: sDeciplnCode D1 with
                                // iActivity 12 gives an ORB fragment testing DISCIPLINE_CODE
                                // against D1 and ACTIVITY_ID=12. The TTL fragment gets the same
                                // two tests.
                                sDisciplineCodeCondn = " AND ORB.DISCIPLINE_CODE=" + @"N*_NCS_SINGLE_QUOTES_*" + sDeciplnCode + @"*_NCS_SINGLE_QUOTES_*" + string.Empty;
                                sDisciplineCodeCondnTL = " AND TTL.DISCIPLINE_CODE=" + @"N*_NCS_SINGLE_QUOTES_*" + sDeciplnCode + @"*_NCS_SINGLE_QUOTES_*" + string.Empty;
                                sDisciplineCodeCondn = sDisciplineCodeCondn + " AND ORB.ACTIVITY_ID=" + iActivity;
                                sDisciplineCodeCondnTL = sDisciplineCodeCondnTL + " AND TTL.ACTIVITY_ID=" + iActivity;
                            }
                        }
                        // Tier two reuses the tier-one query with the activity criterion forced to
                        // "0". It runs when tier one was skipped for lack of a positive activity,
                        // or found nothing. Its fragments test only the discipline, so logs of any
                        // activity under it are counted. Example: D1 plus activity 12 has no
                        // booking but D1 alone does. This tier then matches, and tiers three and
                        // four are skipped.
                        if (sDeciplnCode.Length > 0 && sDisciplineCodeCondn.Length == 0)// discipline based booking
                        {
                            oCriteria = new List<string>();
                            oCriteria.Add(iOrderId.ToString());
                            oCriteria.Add(sResourceId);
                            oCriteria.Add(sDeciplnCode);
                            oCriteria.Add("0");
                            oCriteria.Add(sDate);
                            oBookingDCheckTaskIdDS = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ErrOrderResBookingIdString, oCriteria), false);
                            if (oBookingDCheckTaskIdDS != null && oBookingDCheckTaskIdDS.Tables.Count > 0 && oBookingDCheckTaskIdDS.Tables[0].Rows.Count > 0 && int.TryParse(oBookingDCheckTaskIdDS.Tables[0].Rows[0]["ORDER_RESOURCE_BOOKING_ID"].ToString(), out iRId) && iRId > 0)
                            {
                                sDisciplineCodeCondn = " AND ORB.DISCIPLINE_CODE=" + @"N*_NCS_SINGLE_QUOTES_*" + sDeciplnCode + @"*_NCS_SINGLE_QUOTES_*" + string.Empty;
                                sDisciplineCodeCondnTL = " AND TTL.DISCIPLINE_CODE=" + @"N*_NCS_SINGLE_QUOTES_*" + sDeciplnCode + @"*_NCS_SINGLE_QUOTES_*" + string.Empty;
                            }
                        }
                        // Tier three matches on activity alone, through a separate query that
                        // takes no discipline criterion. It is reached only when neither
                        // discipline tier matched. The appended fragments therefore start from
                        // empty strings and end up as just the ACTIVITY_ID tests on each alias.
                        if (iActivity > 0 && sDisciplineCodeCondn.Length == 0)//Task id based booking
                        {
                            oCriteria = new List<string>();
                            oCriteria.Add(iOrderId.ToString());
                            oCriteria.Add(sResourceId);
                            oCriteria.Add(iActivity.ToString());
                            oCriteria.Add(sDate);
                            // The criteria here are four: order, resource, activity, date. There
                            // is no discipline slot, unlike the two tiers above.
                            oBookingDCheckTaskIdDS = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ErrOrderResBookingIdResIdisTaskId, oCriteria), false);
                            if (oBookingDCheckTaskIdDS != null && oBookingDCheckTaskIdDS.Tables.Count > 0 && oBookingDCheckTaskIdDS.Tables[0].Rows.Count > 0 && int.TryParse(oBookingDCheckTaskIdDS.Tables[0].Rows[0]["ORDER_RESOURCE_BOOKING_ID"].ToString(), out iRId) && iRId > 0)
                            {
                                sDisciplineCodeCondn = sDisciplineCodeCondn + " AND ORB.ACTIVITY_ID=" + iActivity;
                                sDisciplineCodeCondnTL = sDisciplineCodeCondnTL + " AND TTL.ACTIVITY_ID=" + iActivity;
                            }
                        }
                        // Tier four looks for any booking of the resource on the order at the log
                        // date. The two resets change nothing, because this block runs only while
                        // both fragments are still empty.
                        if (sDisciplineCodeCondn.Length == 0)
                        {
                            sDisciplineCodeCondn = string.Empty;
                            sDisciplineCodeCondnTL = string.Empty;
                            DataSet oValidateResBkngForTaskIdDS = new DataSet();
                            oCriteria = new List<string>();
                            oCriteria.Add(iOrderId.ToString());
                            oCriteria.Add(sResourceId);
                            oCriteria.Add(sDate);
                            oValidateResBkngForTaskIdDS = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ErrOrderResBookingIdTaskId, oCriteria), false);
                            if (oValidateResBkngForTaskIdDS != null && oValidateResBkngForTaskIdDS.Tables.Count > 0 && oValidateResBkngForTaskIdDS.Tables[0].Rows.Count > 0 && int.TryParse(oValidateResBkngForTaskIdDS.Tables[0].Rows[0]["ORDER_RESOURCE_BOOKING_ID"].ToString(), out iRId) && iRId > 0)
                            {
                                // A general booking restricts the booking side to rows with no
                                // discipline code and an activity of NULL or 0. The time-log
                                // fragment stays empty, so all the resource's logs on the order
                                // are weighed against that booking.
                                sDisciplineCodeCondn = " AND ORB.DISCIPLINE_CODE IS NULL AND ISNULL(ORB.ACTIVITY_ID,0)=0 ";
                                sDisciplineCodeCondnTL = string.Empty;
                            }
                        }
                        // No tier matched. The count query takes the log user, the order id and
                        // the task id in that order.
                        if (sDisciplineCodeCondn.Length == 0)
                        {
                            oCriteria = new List<string>();
                            oCriteria.Add(sTlUser);
                            oCriteria.Add(iOrderId.ToString());
                            oCriteria.Add(iTaskId.ToString());
                            string sSQLRB = CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ChkTimeSheetUserMappedInOEtOTOrRB, oCriteria);
                            DataSet oDataSetRB = new DataSet();
                            // A single SQL string goes to GetData here, instead of the list used
                            // for the settings and capacity queries.
                            oDataSetRB = oDBManager.GetData(sSQLRB, false);
                            if (oDataSetRB != null && oDataSetRB.Tables.Count > 0 && oDataSetRB.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(oDataSetRB.Tables[0].Rows[0]["CNT"].ToString(), out iCountNonMileStTLs);
                            }
                            // A CNT of 0 rejects the entry. So do a missing row or an unparseable
                            // value, because both leave iCountNonMileStTLs at its initial 0.
                            if (iCountNonMileStTLs == 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ErrOrderORTaskResourceBookingInsufficient), string.Empty, -1, -1, string.Empty);
                                return eRc;
                            }
                            // A positive count still rejects when
                            // BLOCK_TIMESHEET_WITHOUT_RES_BOOKING is 1. Otherwise execution
                            // continues to the capacity check with both fragments empty.
                            if (iValidateUserInWRB == 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ErrOrderResourceBookingShouldNotBeBelow), string.Empty, -1, -1, string.Empty);
                                return eRc;
                            }
                        }



                        // The capacity query runs only when VALIDATE_RESOURCE_BOOKING is 1. Its
                        // eight criteria are positional and must stay in this order: resource,
                        // order, booking fragment, time-log id, duration, time-log fragment,
                        // booking id, iBTActId. When no tier matched, the fragments are empty.
                        // iRId then holds whatever the last row-returning lookup left, or 0 if
                        // none returned a row.
                        if (iValidateRB == 1)
                        {

                            oReplacements = new List<string>();
                            oOptionalFilters = new List<string>();
                            oCriteria = new List<string>();
                            oCriteria.Add(sResourceId);
                            oCriteria.Add(iOrderId.ToString());
                            oCriteria.Add(sDisciplineCodeCondn);
                            oCriteria.Add(iTLid.ToString());
                            oCriteria.Add(dDuration.ToString());
                            oCriteria.Add(sDisciplineCodeCondnTL);
                            oCriteria.Add(iRId.ToString());
                            oCriteria.Add(iBTActId.ToString());
                            oReplacements.Add(CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ChkResBookForTLOrderLevel8247, oCriteria));
                            oDataSet = new System.Data.DataSet();
                            // The list holds just this one query, so the first table of the result
                            // is its answer.
                            oDataSet = oDBManager.GetData(oReplacements, false);

                            // Only a first row whose IS_VALID text differs from "1" rejects. A
                            // null result, a missing table or an empty table lets the entry
                            // through. IS_VALID is compared as text, so a NULL value, which
                            // converts to empty text, rejects as well as "0" does.
                            if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0 && oDataSet.Tables[0].Rows[0]["IS_VALID"].ToString() != "1")
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ErrOrderResourceBookingExceededLastBookingDate), string.Empty, -1, -1, string.Empty);
                                return eRc;
                            }
                        }
                    }
                    //ORDER GROUP BOOKING
                    if (eTimeBookingMode == CEnumerator.Project.TimeBookingMode.Group)
                    {
                        // Order group booking search. It mirrors the resource branch tier for
                        // tier, but uses the group query codes and reads ORDER_GROUP_BOOKING_ID.
                        // The booking fragments are still written against the ORB alias. So the
                        // group capacity query receives the same alias in its fragments as the
                        // resource one.
                        DataSet oBookingDCheckTaskIdDS = new DataSet();
                        string sDisciplineCodeCondn = string.Empty;
                        string sDisciplineCodeCondnTL = string.Empty;
                        if (sDeciplnCode.Length > 0 && iActivity > 0)//if any wbsTask id or taskno or activity id found 
                        {
                            oCriteria = new List<string>();
                            oBookingDCheckTaskIdDS = new DataSet();
                            oCriteria.Add(iOrderId.ToString());
                            oCriteria.Add(sResourceId);
                            oCriteria.Add(sDeciplnCode);
                            oCriteria.Add(iActivity.ToString());
                            oCriteria.Add(sDate);
                            // Same positional criteria as resource tier one: order, resource,
                            // discipline, activity, date. The returned id must again parse to a
                            // value above 0.
                            oBookingDCheckTaskIdDS = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ErrOrderGrpBookingIdString, oCriteria), false);
                            if (oBookingDCheckTaskIdDS != null && oBookingDCheckTaskIdDS.Tables.Count > 0 && oBookingDCheckTaskIdDS.Tables[0].Rows.Count > 0 && int.TryParse(oBookingDCheckTaskIdDS.Tables[0].Rows[0]["ORDER_GROUP_BOOKING_ID"].ToString(), out iRId) && iRId > 0)
                            {
                                sDisciplineCodeCondn = " AND ORB.DISCIPLINE_CODE=" + @"N*_NCS_SINGLE_QUOTES_*" + sDeciplnCode + @"*_NCS_SINGLE_QUOTES_*" + string.Empty;
                                sDisciplineCodeCondnTL = " AND TTL.DISCIPLINE_CODE=" + @"N*_NCS_SINGLE_QUOTES_*" + sDeciplnCode + @"*_NCS_SINGLE_QUOTES_*" + string.Empty;
                                sDisciplineCodeCondn = sDisciplineCodeCondn + " AND ORB.ACTIVITY_ID=" + iActivity;
                                sDisciplineCodeCondnTL = sDisciplineCodeCondnTL + " AND TTL.ACTIVITY_ID=" + iActivity;
                            }
                        }
                        // Discipline-only group tier. Like its resource counterpart, it reuses the
                        // tier-one query with activity "0" and builds fragments without an
                        // activity test.
                        if (sDeciplnCode.Length > 0 && sDisciplineCodeCondn.Length == 0)// discipline based booking
                        {
                            oCriteria = new List<string>();
                            oCriteria.Add(iOrderId.ToString());
                            oCriteria.Add(sResourceId);
                            oCriteria.Add(sDeciplnCode);
                            oCriteria.Add("0");
                            oCriteria.Add(sDate);
                            oBookingDCheckTaskIdDS = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ErrOrderGrpBookingIdString, oCriteria), false);
                            if (oBookingDCheckTaskIdDS != null && oBookingDCheckTaskIdDS.Tables.Count > 0 && oBookingDCheckTaskIdDS.Tables[0].Rows.Count > 0 && int.TryParse(oBookingDCheckTaskIdDS.Tables[0].Rows[0]["ORDER_GROUP_BOOKING_ID"].ToString(), out iRId) && iRId > 0)
                            {
                                sDisciplineCodeCondn = " AND ORB.DISCIPLINE_CODE=" + @"N*_NCS_SINGLE_QUOTES_*" + sDeciplnCode + @"*_NCS_SINGLE_QUOTES_*" + string.Empty;
                                sDisciplineCodeCondnTL = " AND TTL.DISCIPLINE_CODE=" + @"N*_NCS_SINGLE_QUOTES_*" + sDeciplnCode + @"*_NCS_SINGLE_QUOTES_*" + string.Empty;
                            }
                        }
                        // Activity-only group tier. It appends to empty fragments, so only
                        // ACTIVITY_ID tests on ORB and TTL result.
                        if (iActivity > 0 && sDisciplineCodeCondn.Length == 0)//Task id based booking
                        {
                            oCriteria = new List<string>();
                            oCriteria.Add(iOrderId.ToString());
                            oCriteria.Add(sResourceId);
                            oCriteria.Add(iActivity.ToString());
                            oCriteria.Add(sDate);
                            oBookingDCheckTaskIdDS = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ErrOrderGrpBookingIdResIdisTaskId, oCriteria), false);
                            if (oBookingDCheckTaskIdDS != null && oBookingDCheckTaskIdDS.Tables.Count > 0 && oBookingDCheckTaskIdDS.Tables[0].Rows.Count > 0 && int.TryParse(oBookingDCheckTaskIdDS.Tables[0].Rows[0]["ORDER_GROUP_BOOKING_ID"].ToString(), out iRId) && iRId > 0)
                            {
                                sDisciplineCodeCondn = sDisciplineCodeCondn + " AND ORB.ACTIVITY_ID=" + iActivity;
                                sDisciplineCodeCondnTL = sDisciplineCodeCondnTL + " AND TTL.ACTIVITY_ID=" + iActivity;
                            }
                        }

                        // General group booking. A match limits the booking side to rows without
                        // discipline or activity and leaves the time-log side unfiltered, exactly
                        // as in the resource branch.
                        if (sDisciplineCodeCondn.Length == 0)
                        {
                            sDisciplineCodeCondn = string.Empty;
                            sDisciplineCodeCondnTL = string.Empty;
                            DataSet oValidateResBkngForTaskIdDS = new DataSet();
                            oCriteria = new List<string>();
                            oCriteria.Add(iOrderId.ToString());
                            oCriteria.Add(sResourceId);
                            oCriteria.Add(sDate);
                            oValidateResBkngForTaskIdDS = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ErrOrderGrpBookingIdTaskId, oCriteria), false);
                            if (oValidateResBkngForTaskIdDS != null && oValidateResBkngForTaskIdDS.Tables.Count > 0 && oValidateResBkngForTaskIdDS.Tables[0].Rows.Count > 0 && int.TryParse(oValidateResBkngForTaskIdDS.Tables[0].Rows[0]["ORDER_GROUP_BOOKING_ID"].ToString(), out iRId) && iRId > 0)
                            {
                                sDisciplineCodeCondn = " AND ORB.DISCIPLINE_CODE IS NULL AND ISNULL(ORB.ACTIVITY_ID,0)=0 ";
                                sDisciplineCodeCondnTL = string.Empty;
                            }
                        }
                        // The no-booking check repeats the resource branch verbatim, including its
                        // messages. A missing group booking therefore reports the same
                        // insufficient-booking and not-below messages as a missing resource
                        // booking.
                        if (sDisciplineCodeCondn.Length == 0)
                        {
                            oCriteria = new List<string>();
                            oCriteria.Add(sTlUser);
                            oCriteria.Add(iOrderId.ToString());
                            oCriteria.Add(iTaskId.ToString());
                            string sSQLRB = CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ChkTimeSheetUserMappedInOEtOTOrRB, oCriteria);
                            DataSet oDataSetRB = new DataSet();
                            oDataSetRB = oDBManager.GetData(sSQLRB, false);
                            if (oDataSetRB != null && oDataSetRB.Tables.Count > 0 && oDataSetRB.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(oDataSetRB.Tables[0].Rows[0]["CNT"].ToString(), out iCountNonMileStTLs);
                            }
                            if (iCountNonMileStTLs == 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ErrOrderORTaskResourceBookingInsufficient), string.Empty, -1, -1, string.Empty);
                                return eRc;
                            }
                            if (iValidateUserInWRB == 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ErrOrderResourceBookingShouldNotBeBelow), string.Empty, -1, -1, string.Empty);
                                return eRc;
                            }
                        }
                        // Group capacity check. It takes the same eight positional criteria as the
                        // resource version with the group query code. A failing IS_VALID adds the
                        // group-specific exceeded message instead of the resource one.
                        if (iValidateRB == 1)
                        {
                            oReplacements = new List<string>();
                            oOptionalFilters = new List<string>();
                            oCriteria = new List<string>();
                            oCriteria.Add(sResourceId);
                            oCriteria.Add(iOrderId.ToString());
                            oCriteria.Add(sDisciplineCodeCondn);
                            oCriteria.Add(iTLid.ToString());
                            oCriteria.Add(dDuration.ToString());
                            oCriteria.Add(sDisciplineCodeCondnTL);
                            oCriteria.Add(iRId.ToString());
                            oCriteria.Add(iBTActId.ToString());
                            oReplacements.Add(CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ChkGrpBookForTLOrderLevel8247, oCriteria));
                            oDataSet = new System.Data.DataSet();
                            oDataSet = oDBManager.GetData(oReplacements, false);

                            if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0 && oDataSet.Tables[0].Rows[0]["IS_VALID"].ToString() != "1")
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ErrOrderGroupBookingExceededLastBookingDate), string.Empty, -1, -1, string.Empty);
                                return eRc;
                            }

                        }
                    }
                }
                else if (iTimeBookingLevel == 1)//0,ORDER LEVEL AND 1 FOR TASKLEVEL
                {

                    // WBS TASK RESOURCE BOOKING
                    if (eTimeBookingMode == CEnumerator.Project.TimeBookingMode.Resource)
                    {

                        // WBS task resource booking search. The four tiers are those of the order
                        // level, with three differences. Each lookup is keyed by iTaskId instead
                        // of the order id, reads WBS_TASK_RESOURCE_BOOKING_ID, and builds booking
                        // fragments on the WTRB alias. The time-log fragments keep the TTL alias.
                        DataSet oBookingDCheckTaskIdDS = new DataSet();
                        string sDisciplineCodeCondn = string.Empty;
                        string sDisciplineCodeCondnTL = string.Empty;
                        if (sDeciplnCode.Length > 0 && iActivity > 0)//if any wbsTask id or taskno or activity id found 
                        {
                            oCriteria = new List<string>();
                            oBookingDCheckTaskIdDS = new DataSet();
                            // iTaskId is not checked for being positive at this level. A zero task
                            // id is passed to each task lookup as "0", unlike in the combined
                            // view.
                            oCriteria.Add(iTaskId.ToString());
                            oCriteria.Add(sResourceId);
                            oCriteria.Add(sDeciplnCode);
                            oCriteria.Add(iActivity.ToString());
                            oCriteria.Add(sDate);
                            oBookingDCheckTaskIdDS = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ErrWBSTaskResBookingIdString, oCriteria), false);
                            if (oBookingDCheckTaskIdDS != null && oBookingDCheckTaskIdDS.Tables.Count > 0 && oBookingDCheckTaskIdDS.Tables[0].Rows.Count > 0 && int.TryParse(oBookingDCheckTaskIdDS.Tables[0].Rows[0]["WBS_TASK_RESOURCE_BOOKING_ID"].ToString(), out iRId) && iRId > 0)
                            {
                                sDisciplineCodeCondn = " AND WTRB.DISCIPLINE_CODE=" + @"N*_NCS_SINGLE_QUOTES_*" + sDeciplnCode + @"*_NCS_SINGLE_QUOTES_*" + string.Empty;
                                sDisciplineCodeCondnTL = " AND TTL.DISCIPLINE_CODE=" + @"N*_NCS_SINGLE_QUOTES_*" + sDeciplnCode + @"*_NCS_SINGLE_QUOTES_*" + string.Empty;
                                sDisciplineCodeCondn = sDisciplineCodeCondn + " AND WTRB.ACTIVITY_ID=" + iActivity;
                                sDisciplineCodeCondnTL = sDisciplineCodeCondnTL + " AND TTL.ACTIVITY_ID=" + iActivity;
                            }
                        }
                        // Discipline-only task tier, with the activity criterion forced to "0" as
                        // at order level.
                        if (sDeciplnCode.Length > 0 && sDisciplineCodeCondn.Length == 0)// discipline based booking
                        {
                            oCriteria = new List<string>();
                            oCriteria.Add(iTaskId.ToString());
                            oCriteria.Add(sResourceId);
                            oCriteria.Add(sDeciplnCode);
                            oCriteria.Add("0");
                            oCriteria.Add(sDate);
                            oBookingDCheckTaskIdDS = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ErrWBSTaskResBookingIdString, oCriteria), false);
                            if (oBookingDCheckTaskIdDS != null && oBookingDCheckTaskIdDS.Tables.Count > 0 && oBookingDCheckTaskIdDS.Tables[0].Rows.Count > 0 && int.TryParse(oBookingDCheckTaskIdDS.Tables[0].Rows[0]["WBS_TASK_RESOURCE_BOOKING_ID"].ToString(), out iRId) && iRId > 0)
                            {
                                sDisciplineCodeCondn = " AND WTRB.DISCIPLINE_CODE=" + @"N*_NCS_SINGLE_QUOTES_*" + sDeciplnCode + @"*_NCS_SINGLE_QUOTES_*" + string.Empty;
                                sDisciplineCodeCondnTL = " AND TTL.DISCIPLINE_CODE=" + @"N*_NCS_SINGLE_QUOTES_*" + sDeciplnCode + @"*_NCS_SINGLE_QUOTES_*" + string.Empty;
                            }
                        }
                        if (iActivity > 0 && sDisciplineCodeCondn.Length == 0)//Task id based booking
                        {
                            oCriteria = new List<string>();
                            oCriteria.Add(iTaskId.ToString());
                            oCriteria.Add(sResourceId);
                            oCriteria.Add(iActivity.ToString());
                            oCriteria.Add(sDate);
                            // Activity-only task tier with its own query code. It has four
                            // criteria: task, resource, activity, date.
                            oBookingDCheckTaskIdDS = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ErrWBSTaskResourceBookingIdResIdisTaskId, oCriteria), false);
                            if (oBookingDCheckTaskIdDS != null && oBookingDCheckTaskIdDS.Tables.Count > 0 && oBookingDCheckTaskIdDS.Tables[0].Rows.Count > 0 && int.TryParse(oBookingDCheckTaskIdDS.Tables[0].Rows[0]["WBS_TASK_RESOURCE_BOOKING_ID"].ToString(), out iRId) && iRId > 0)
                            {
                                sDisciplineCodeCondn = sDisciplineCodeCondn + " AND WTRB.ACTIVITY_ID=" + iActivity;
                                sDisciplineCodeCondnTL = sDisciplineCodeCondnTL + " AND TTL.ACTIVITY_ID=" + iActivity;
                            }
                        }
                        if (sDisciplineCodeCondn.Length == 0)
                        {
                            sDisciplineCodeCondn = string.Empty;
                            sDisciplineCodeCondnTL = string.Empty;
                            DataSet oValidateResBkngForTaskIdDS = new DataSet();
                            oCriteria = new List<string>();
                            oCriteria.Add(iTaskId.ToString());
                            oCriteria.Add(sResourceId);
                            oCriteria.Add(sDate);
                            oValidateResBkngForTaskIdDS = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ErrWBSTaskResourceBookingIdTaskId, oCriteria), false);
                            if (oValidateResBkngForTaskIdDS != null && oValidateResBkngForTaskIdDS.Tables.Count > 0 && oValidateResBkngForTaskIdDS.Tables[0].Rows.Count > 0 && int.TryParse(oValidateResBkngForTaskIdDS.Tables[0].Rows[0]["WBS_TASK_RESOURCE_BOOKING_ID"].ToString(), out iRId) && iRId > 0)
                            {
                                // General task booking fragment. It has the same shape as the
                                // order one, but is written against WTRB.
                                sDisciplineCodeCondn = " AND WTRB.DISCIPLINE_CODE IS NULL AND ISNULL(WTRB.ACTIVITY_ID,0)=0 ";
                                sDisciplineCodeCondnTL = string.Empty;
                            }
                        }
                        // The no-booking count query still receives the order id as well as the
                        // task id, in the same order as at the order level.
                        if (sDisciplineCodeCondn.Length == 0)
                        {
                            oCriteria = new List<string>();
                            oCriteria.Add(sTlUser);
                            oCriteria.Add(iOrderId.ToString());
                            oCriteria.Add(iTaskId.ToString());
                            string sSQLRB = CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ChkTimeSheetUserMappedInOEtOTOrRB, oCriteria);
                            DataSet oDataSetRB = new DataSet();
                            oDataSetRB = oDBManager.GetData(sSQLRB, false);
                            if (oDataSetRB != null && oDataSetRB.Tables.Count > 0 && oDataSetRB.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(oDataSetRB.Tables[0].Rows[0]["CNT"].ToString(), out iCountNonMileStTLs);
                            }
                            if (iCountNonMileStTLs == 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ErrOrderORTaskResourceBookingInsufficient), string.Empty, -1, -1, string.Empty);
                                return eRc;
                            }
                            if (iValidateUserInWRB == 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ErrOrderResourceBookingShouldNotBeBelow), string.Empty, -1, -1, string.Empty);
                                return eRc;
                            }
                        }

                        // Task-level capacity check with nine criteria. They are the order-level
                        // eight with iTaskId inserted after the duration, so the time-log
                        // fragment, booking id and iBTActId each move one position later. Keep
                        // this order in step with the query behind
                        // ChkResBookForTLWbsTaskLevel8245.
                        if (iValidateRB == 1)
                        {
                            oReplacements = new List<string>();
                            oReplacements = new List<string>();
                            oOptionalFilters = new List<string>();
                            oCriteria = new List<string>();
                            oCriteria.Add(sResourceId);
                            oCriteria.Add(iOrderId.ToString());
                            oCriteria.Add(sDisciplineCodeCondn);
                            oCriteria.Add(iTLid.ToString());
                            oCriteria.Add(dDuration.ToString());
                            oCriteria.Add(iTaskId.ToString());
                            oCriteria.Add(sDisciplineCodeCondnTL);
                            oCriteria.Add(iRId.ToString());
                            oCriteria.Add(iBTActId.ToString());
                            oReplacements.Add(CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ChkResBookForTLWbsTaskLevel8245, oCriteria));
                            oDataSet = new System.Data.DataSet();
                            oDataSet = oDBManager.GetData(oReplacements, false);

                            // Same IS_VALID rule as before. A rejection here uses the
                            // task-specific exceeded message.
                            if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0 && oDataSet.Tables[0].Rows[0]["IS_VALID"].ToString() != "1")
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ErrTaskResourceBookingExceededLastBookingDate), string.Empty, -1, -1, string.Empty);
                                return eRc;
                            }
                        }
                    }
                    //WBS TASK GROUP BOOKING
                    if (eTimeBookingMode == CEnumerator.Project.TimeBookingMode.Group)
                    {
                        // WBS task group booking search. It uses task-keyed tiers as in the task
                        // resource branch, with group query codes, WBS_TASK_GROUP_BOOKING_ID and
                        // the WTGB alias for the booking side.
                        DataSet oBookingDCheckTaskIdDS = new DataSet();
                        string sDisciplineCodeCondn = string.Empty;
                        string sDisciplineCodeCondnTL = string.Empty;
                        if (sDeciplnCode.Length > 0 && iActivity > 0)//if any wbsTask id or taskno or activity id found 
                        {
                            oCriteria = new List<string>();
                            oBookingDCheckTaskIdDS = new DataSet();
                            oCriteria.Add(iTaskId.ToString());
                            oCriteria.Add(sResourceId);
                            oCriteria.Add(sDeciplnCode);
                            oCriteria.Add(iActivity.ToString());
                            oCriteria.Add(sDate);
                            oBookingDCheckTaskIdDS = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ErrWBSTaskGrpBookingIdString, oCriteria), false);
                            if (oBookingDCheckTaskIdDS != null && oBookingDCheckTaskIdDS.Tables.Count > 0 && oBookingDCheckTaskIdDS.Tables[0].Rows.Count > 0 && int.TryParse(oBookingDCheckTaskIdDS.Tables[0].Rows[0]["WBS_TASK_GROUP_BOOKING_ID"].ToString(), out iRId) && iRId > 0)
                            {
                                sDisciplineCodeCondn = " AND WTGB.DISCIPLINE_CODE=" + @"N*_NCS_SINGLE_QUOTES_*" + sDeciplnCode + @"*_NCS_SINGLE_QUOTES_*" + string.Empty;
                                sDisciplineCodeCondnTL = " AND TTL.DISCIPLINE_CODE=" + @"N*_NCS_SINGLE_QUOTES_*" + sDeciplnCode + @"*_NCS_SINGLE_QUOTES_*" + string.Empty;
                                sDisciplineCodeCondn = sDisciplineCodeCondn + " AND WTGB.ACTIVITY_ID=" + iActivity;
                                sDisciplineCodeCondnTL = sDisciplineCodeCondnTL + " AND TTL.ACTIVITY_ID=" + iActivity;
                            }
                        }
                        if (sDeciplnCode.Length > 0 && sDisciplineCodeCondn.Length == 0)// discipline based booking
                        {
                            oCriteria = new List<string>();
                            oCriteria.Add(iTaskId.ToString());
                            oCriteria.Add(sResourceId);
                            oCriteria.Add(sDeciplnCode);
                            oCriteria.Add("0");
                            oCriteria.Add(sDate);
                            oBookingDCheckTaskIdDS = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ErrWBSTaskGrpBookingIdString, oCriteria), false);
                            if (oBookingDCheckTaskIdDS != null && oBookingDCheckTaskIdDS.Tables.Count > 0 && oBookingDCheckTaskIdDS.Tables[0].Rows.Count > 0 && int.TryParse(oBookingDCheckTaskIdDS.Tables[0].Rows[0]["WBS_TASK_GROUP_BOOKING_ID"].ToString(), out iRId) && iRId > 0)
                            {
                                sDisciplineCodeCondn = " AND WTGB.DISCIPLINE_CODE=" + @"N*_NCS_SINGLE_QUOTES_*" + sDeciplnCode + @"*_NCS_SINGLE_QUOTES_*" + string.Empty;
                                sDisciplineCodeCondnTL = " AND TTL.DISCIPLINE_CODE=" + @"N*_NCS_SINGLE_QUOTES_*" + sDeciplnCode + @"*_NCS_SINGLE_QUOTES_*" + string.Empty;
                            }
                        }

                        // Activity-only task group tier. It is reached only when neither
                        // discipline tier matched, so the fragments contain only activity tests.
                        if (iActivity > 0 && sDisciplineCodeCondn.Length == 0)//Task id based booking
                        {
                            oCriteria = new List<string>();
                            oCriteria.Add(iTaskId.ToString());
                            oCriteria.Add(sResourceId);
                            oCriteria.Add(iActivity.ToString());
                            oCriteria.Add(sDate);
                            oBookingDCheckTaskIdDS = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ErrWBSTaskGrpBookingIdResIdisTaskId, oCriteria), false);
                            if (oBookingDCheckTaskIdDS != null && oBookingDCheckTaskIdDS.Tables.Count > 0 && oBookingDCheckTaskIdDS.Tables[0].Rows.Count > 0 && int.TryParse(oBookingDCheckTaskIdDS.Tables[0].Rows[0]["WBS_TASK_GROUP_BOOKING_ID"].ToString(), out iRId) && iRId > 0)
                            {
                                sDisciplineCodeCondn = sDisciplineCodeCondn + " AND WTGB.ACTIVITY_ID=" + iActivity;
                                sDisciplineCodeCondnTL = sDisciplineCodeCondnTL + " AND TTL.ACTIVITY_ID=" + iActivity;
                            }
                        }
                        if (sDisciplineCodeCondn.Length == 0)
                        {
                            sDisciplineCodeCondn = string.Empty;
                            sDisciplineCodeCondnTL = string.Empty;
                            DataSet oValidateResBkngForTaskIdDS = new DataSet();
                            oCriteria = new List<string>();
                            oCriteria.Add(iTaskId.ToString());
                            oCriteria.Add(sResourceId);
                            oCriteria.Add(sDate);
                            oValidateResBkngForTaskIdDS = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ErrWBSTaskGrpBookingIdTaskId, oCriteria), false);
                            if (oValidateResBkngForTaskIdDS != null && oValidateResBkngForTaskIdDS.Tables.Count > 0 && oValidateResBkngForTaskIdDS.Tables[0].Rows.Count > 0 && int.TryParse(oValidateResBkngForTaskIdDS.Tables[0].Rows[0]["WBS_TASK_GROUP_BOOKING_ID"].ToString(), out iRId) && iRId > 0)
                            {
                                // A general task group booking limits WTGB to rows without
                                // discipline or activity. It leaves the time-log side unfiltered.
                                sDisciplineCodeCondn = " AND WTGB.DISCIPLINE_CODE IS NULL AND ISNULL(WTGB.ACTIVITY_ID,0)=0 ";
                                sDisciplineCodeCondnTL = string.Empty;
                            }
                        }
                        if (sDisciplineCodeCondn.Length == 0)
                        {
                            oCriteria = new List<string>();
                            oCriteria.Add(sTlUser);
                            oCriteria.Add(iOrderId.ToString());
                            oCriteria.Add(iTaskId.ToString());
                            string sSQLRB = CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ChkTimeSheetUserMappedInOEtOTOrRB, oCriteria);
                            DataSet oDataSetRB = new DataSet();
                            oDataSetRB = oDBManager.GetData(sSQLRB, false);
                            if (oDataSetRB != null && oDataSetRB.Tables.Count > 0 && oDataSetRB.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(oDataSetRB.Tables[0].Rows[0]["CNT"].ToString(), out iCountNonMileStTLs);
                            }
                            if (iCountNonMileStTLs == 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ErrOrderORTaskResourceBookingInsufficient), string.Empty, -1, -1, string.Empty);
                                return eRc;
                            }
                            if (iValidateUserInWRB == 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ErrOrderResourceBookingShouldNotBeBelow), string.Empty, -1, -1, string.Empty);
                                return eRc;
                            }
                        }

                        // Task group capacity check, with the same nine positional criteria as the
                        // task resource check and iTaskId sixth.
                        if (iValidateRB == 1)
                        {
                            oReplacements = new List<string>();
                            oOptionalFilters = new List<string>();
                            oCriteria = new List<string>();
                            oCriteria.Add(sResourceId);
                            oCriteria.Add(iOrderId.ToString());
                            oCriteria.Add(sDisciplineCodeCondn);
                            oCriteria.Add(iTLid.ToString());
                            oCriteria.Add(dDuration.ToString());
                            oCriteria.Add(iTaskId.ToString());
                            oCriteria.Add(sDisciplineCodeCondnTL);
                            oCriteria.Add(iRId.ToString());
                            oCriteria.Add(iBTActId.ToString());
                            oReplacements.Add(CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ChkGrpBookForTLWbsTaskLevel8245, oCriteria));
                            oDataSet = new System.Data.DataSet();
                            oDataSet = oDBManager.GetData(oReplacements, false);

                            if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0 && oDataSet.Tables[0].Rows[0]["IS_VALID"].ToString() != "1")
                            {
                                // A failing IS_VALID here reports the task group exceeded message.
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ErrTaskGroupBookingExceededLastBookingDate), string.Empty, -1, -1, string.Empty);
                                return eRc;
                            }
                        }
                    }
                }
                else if (iTimeBookingLevel == 2)//2 FOR COMBOVIEW
                {
                    // WBS TASK AND ORDER RESOURCE BOOKING
                    if (eTimeBookingMode == CEnumerator.Project.TimeBookingMode.Resource)
                    {

                        // Combined view, resource mode. Task-level tiers run first, each guarded
                        // by iTaskId > 0. If none matches, the order-level tiers run. The prefix
                        // of the chosen booking fragment later decides which capacity query runs:
                        // WTRB for a task booking, ORB for an order booking.
                        DataSet oBookingDCheckTaskIdDS = new DataSet();
                        string sDisciplineCodeCondn = string.Empty;
                        string sDisciplineCodeCondnTL = string.Empty;

                        // Example: iTaskId 0 skips all four task tiers, including the general task
                        // tier, and control goes straight to the order-level fallback.
                        if (iTaskId > 0 && sDeciplnCode.Length > 0 && iActivity > 0)//if any wbsTask id or taskno or activity id found 
                        {
                            oCriteria = new List<string>();
                            oBookingDCheckTaskIdDS = new DataSet();
                            oCriteria.Add(iTaskId.ToString());
                            oCriteria.Add(sResourceId);
                            oCriteria.Add(sDeciplnCode);
                            oCriteria.Add(iActivity.ToString());
                            oCriteria.Add(sDate);
                            oBookingDCheckTaskIdDS = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ErrWBSTaskResBookingIdString, oCriteria), false);
                            if (oBookingDCheckTaskIdDS != null && oBookingDCheckTaskIdDS.Tables.Count > 0 && oBookingDCheckTaskIdDS.Tables[0].Rows.Count > 0 && int.TryParse(oBookingDCheckTaskIdDS.Tables[0].Rows[0]["WBS_TASK_RESOURCE_BOOKING_ID"].ToString(), out iRId) && iRId > 0)
                            {
                                sDisciplineCodeCondn = " AND WTRB.DISCIPLINE_CODE=" + @"N*_NCS_SINGLE_QUOTES_*" + sDeciplnCode + @"*_NCS_SINGLE_QUOTES_*" + string.Empty;
                                sDisciplineCodeCondnTL = " AND TTL.DISCIPLINE_CODE=" + @"N*_NCS_SINGLE_QUOTES_*" + sDeciplnCode + @"*_NCS_SINGLE_QUOTES_*" + string.Empty;
                                sDisciplineCodeCondn = sDisciplineCodeCondn + " AND WTRB.ACTIVITY_ID=" + iActivity;
                                sDisciplineCodeCondnTL = sDisciplineCodeCondnTL + " AND TTL.ACTIVITY_ID=" + iActivity;
                            }
                        }

                        if (iTaskId > 0 && sDeciplnCode.Length > 0 && sDisciplineCodeCondn.Length == 0)// discipline based booking
                        {
                            oCriteria = new List<string>();
                            oCriteria.Add(iTaskId.ToString());
                            oCriteria.Add(sResourceId);
                            oCriteria.Add(sDeciplnCode);
                            oCriteria.Add("0");
                            oCriteria.Add(sDate);
                            oBookingDCheckTaskIdDS = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ErrWBSTaskResBookingIdString, oCriteria), false);
                            if (oBookingDCheckTaskIdDS != null && oBookingDCheckTaskIdDS.Tables.Count > 0 && oBookingDCheckTaskIdDS.Tables[0].Rows.Count > 0 && int.TryParse(oBookingDCheckTaskIdDS.Tables[0].Rows[0]["WBS_TASK_RESOURCE_BOOKING_ID"].ToString(), out iRId) && iRId > 0)
                            {
                                sDisciplineCodeCondn = " AND WTRB.DISCIPLINE_CODE=" + @"N*_NCS_SINGLE_QUOTES_*" + sDeciplnCode + @"*_NCS_SINGLE_QUOTES_*" + string.Empty;
                                sDisciplineCodeCondnTL = " AND TTL.DISCIPLINE_CODE=" + @"N*_NCS_SINGLE_QUOTES_*" + sDeciplnCode + @"*_NCS_SINGLE_QUOTES_*" + string.Empty;
                            }
                        }
                        // Activity-only task tier, also gated on a positive task id.
                        if (iTaskId > 0 && iActivity > 0 && sDisciplineCodeCondn.Length == 0)//Task id based booking
                        {
                            oCriteria = new List<string>();
                            oCriteria.Add(iTaskId.ToString());
                            oCriteria.Add(sResourceId);
                            oCriteria.Add(iActivity.ToString());
                            oCriteria.Add(sDate);
                            oBookingDCheckTaskIdDS = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ErrWBSTaskResourceBookingIdResIdisTaskId, oCriteria), false);
                            if (oBookingDCheckTaskIdDS != null && oBookingDCheckTaskIdDS.Tables.Count > 0 && oBookingDCheckTaskIdDS.Tables[0].Rows.Count > 0 && int.TryParse(oBookingDCheckTaskIdDS.Tables[0].Rows[0]["WBS_TASK_RESOURCE_BOOKING_ID"].ToString(), out iRId) && iRId > 0)
                            {
                                sDisciplineCodeCondn = sDisciplineCodeCondn + " AND WTRB.ACTIVITY_ID=" + iActivity;
                                sDisciplineCodeCondnTL = sDisciplineCodeCondnTL + " AND TTL.ACTIVITY_ID=" + iActivity;
                            }
                        }

                        // The general task tier is skipped for a non-positive task id, as are the
                        // three tiers above it.
                        if (iTaskId > 0 && sDisciplineCodeCondn.Length == 0)
                        {
                            sDisciplineCodeCondn = string.Empty;
                            sDisciplineCodeCondnTL = string.Empty;
                            DataSet oValidateResBkngForTaskIdDS = new DataSet();
                            oCriteria = new List<string>();
                            oCriteria.Add(iTaskId.ToString());
                            oCriteria.Add(sResourceId);
                            oCriteria.Add(sDate);
                            oValidateResBkngForTaskIdDS = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ErrWBSTaskResourceBookingIdTaskId, oCriteria), false);
                            if (oValidateResBkngForTaskIdDS != null && oValidateResBkngForTaskIdDS.Tables.Count > 0 && oValidateResBkngForTaskIdDS.Tables[0].Rows.Count > 0 && int.TryParse(oValidateResBkngForTaskIdDS.Tables[0].Rows[0]["WBS_TASK_RESOURCE_BOOKING_ID"].ToString(), out iRId) && iRId > 0)
                            {
                                sDisciplineCodeCondn = " AND WTRB.DISCIPLINE_CODE IS NULL AND ISNULL(WTRB.ACTIVITY_ID,0)=0 ";
                                sDisciplineCodeCondnTL = string.Empty;
                            }
                        }
                        // Order-level fallback, reached only when no task booking matched. It runs
                        // the same four order tiers as level 0, on the ORB alias. iRId is shared,
                        // so a task lookup that returned a row can leave its id in iRId when every
                        // order lookup returns no row.
                        if (sDisciplineCodeCondn.Length == 0)
                        {
                            sDisciplineCodeCondn = string.Empty;
                            sDisciplineCodeCondnTL = string.Empty;
                            if (sDeciplnCode.Length > 0 && iActivity > 0)//if any wbsTask id or taskno or activity id found 
                            {
                                oCriteria = new List<string>();
                                oBookingDCheckTaskIdDS = new DataSet();
                                oCriteria.Add(iOrderId.ToString());
                                oCriteria.Add(sResourceId);
                                oCriteria.Add(sDeciplnCode);
                                oCriteria.Add(iActivity.ToString());
                                oCriteria.Add(sDate);
                                oBookingDCheckTaskIdDS = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ErrOrderResBookingIdString, oCriteria), false);
                                if (oBookingDCheckTaskIdDS != null && oBookingDCheckTaskIdDS.Tables.Count > 0 && oBookingDCheckTaskIdDS.Tables[0].Rows.Count > 0 && int.TryParse(oBookingDCheckTaskIdDS.Tables[0].Rows[0]["ORDER_RESOURCE_BOOKING_ID"].ToString(), out iRId) && iRId > 0)
                                {
                                    sDisciplineCodeCondn = " AND ORB.DISCIPLINE_CODE=" + @"N*_NCS_SINGLE_QUOTES_*" + sDeciplnCode + @"*_NCS_SINGLE_QUOTES_*" + string.Empty;
                                    sDisciplineCodeCondnTL = " AND TTL.DISCIPLINE_CODE=" + @"N*_NCS_SINGLE_QUOTES_*" + sDeciplnCode + @"*_NCS_SINGLE_QUOTES_*" + string.Empty;
                                    sDisciplineCodeCondn = sDisciplineCodeCondn + " AND ORB.ACTIVITY_ID=" + iActivity;
                                    sDisciplineCodeCondnTL = sDisciplineCodeCondnTL + " AND TTL.ACTIVITY_ID=" + iActivity;
                                }
                            }
                            if (sDeciplnCode.Length > 0 && sDisciplineCodeCondn.Length == 0)// discipline based booking
                            {
                                oCriteria = new List<string>();
                                oCriteria.Add(iOrderId.ToString());
                                oCriteria.Add(sResourceId);
                                oCriteria.Add(sDeciplnCode);
                                oCriteria.Add("0");
                                oCriteria.Add(sDate);
                                oBookingDCheckTaskIdDS = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ErrOrderResBookingIdString, oCriteria), false);
                                if (oBookingDCheckTaskIdDS != null && oBookingDCheckTaskIdDS.Tables.Count > 0 && oBookingDCheckTaskIdDS.Tables[0].Rows.Count > 0 && int.TryParse(oBookingDCheckTaskIdDS.Tables[0].Rows[0]["ORDER_RESOURCE_BOOKING_ID"].ToString(), out iRId) && iRId > 0)
                                {
                                    sDisciplineCodeCondn = " AND ORB.DISCIPLINE_CODE=" + @"N*_NCS_SINGLE_QUOTES_*" + sDeciplnCode + @"*_NCS_SINGLE_QUOTES_*" + string.Empty;
                                    sDisciplineCodeCondnTL = " AND TTL.DISCIPLINE_CODE=" + @"N*_NCS_SINGLE_QUOTES_*" + sDeciplnCode + @"*_NCS_SINGLE_QUOTES_*" + string.Empty;
                                }
                            }
                            if (iActivity > 0 && sDisciplineCodeCondn.Length == 0)//Task id based booking
                            {
                                oCriteria = new List<string>();
                                oCriteria.Add(iOrderId.ToString());
                                oCriteria.Add(sResourceId);
                                oCriteria.Add(iActivity.ToString());
                                oCriteria.Add(sDate);
                                oBookingDCheckTaskIdDS = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ErrOrderResBookingIdResIdisTaskId, oCriteria), false);
                                if (oBookingDCheckTaskIdDS != null && oBookingDCheckTaskIdDS.Tables.Count > 0 && oBookingDCheckTaskIdDS.Tables[0].Rows.Count > 0 && int.TryParse(oBookingDCheckTaskIdDS.Tables[0].Rows[0]["ORDER_RESOURCE_BOOKING_ID"].ToString(), out iRId) && iRId > 0)
                                {
                                    sDisciplineCodeCondn = sDisciplineCodeCondn + " AND ORB.ACTIVITY_ID=" + iActivity;
                                    sDisciplineCodeCondnTL = sDisciplineCodeCondnTL + " AND TTL.ACTIVITY_ID=" + iActivity;
                                }
                            }
                            // General order booking tier of the fallback. Its fragment begins with
                            // the ORB prefix, so the task capacity query below is skipped for it.
                            if (sDisciplineCodeCondn.Length == 0)
                            {
                                sDisciplineCodeCondn = string.Empty;
                                sDisciplineCodeCondnTL = string.Empty;
                                DataSet oValidateResBkngForTaskIdDS1 = new DataSet();
                                oCriteria = new List<string>();
                                oCriteria.Add(iOrderId.ToString());
                                oCriteria.Add(sResourceId);
                                oCriteria.Add(sDate);
                                oValidateResBkngForTaskIdDS1 = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ErrOrderResBookingIdTaskId, oCriteria), false);
                                if (oValidateResBkngForTaskIdDS1 != null && oValidateResBkngForTaskIdDS1.Tables.Count > 0 && oValidateResBkngForTaskIdDS1.Tables[0].Rows.Count > 0 && int.TryParse(oValidateResBkngForTaskIdDS1.Tables[0].Rows[0]["ORDER_RESOURCE_BOOKING_ID"].ToString(), out iRId) && iRId > 0)
                                {
                                    sDisciplineCodeCondn = " AND ORB.DISCIPLINE_CODE IS NULL AND ISNULL(ORB.ACTIVITY_ID,0)=0 ";
                                    sDisciplineCodeCondnTL = string.Empty;
                                }
                            }
                        }
                        // Reached only when neither a task booking nor an order booking matched.
                        // The same count and flag rules then apply as in the single-level
                        // branches.
                        if (sDisciplineCodeCondn.Length == 0)
                        {
                            oCriteria = new List<string>();
                            oCriteria.Add(sTlUser);
                            oCriteria.Add(iOrderId.ToString());
                            oCriteria.Add(iTaskId.ToString());
                            string sSQLRB = CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ChkTimeSheetUserMappedInOEtOTOrRB, oCriteria);
                            DataSet oDataSetRB = new DataSet();
                            oDataSetRB = oDBManager.GetData(sSQLRB, false);
                            if (oDataSetRB != null && oDataSetRB.Tables.Count > 0 && oDataSetRB.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(oDataSetRB.Tables[0].Rows[0]["CNT"].ToString(), out iCountNonMileStTLs);
                            }
                            if (iCountNonMileStTLs == 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ErrOrderORTaskResourceBookingInsufficient), string.Empty, -1, -1, string.Empty);
                                return eRc;
                            }
                            if (iValidateUserInWRB == 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ErrOrderResourceBookingShouldNotBeBelow), string.Empty, -1, -1, string.Empty);
                                return eRc;
                            }
                        }

                        // Both capacity queries are prepared, and each is skipped according to the
                        // fragment prefix. A fragment starting " AND WTRB." means a task booking
                        // matched, so only the task query runs. One starting " AND ORB." runs only
                        // the order query. An empty fragment matches neither prefix, so both run
                        // and either can reject.
                        if (iValidateRB == 1)
                        {
                            oReplacements = new List<string>();
                            oOptionalFilters = new List<string>();
                            oCriteria = new List<string>();
                            oCriteria.Add(sResourceId);
                            oCriteria.Add(iOrderId.ToString());
                            oCriteria.Add(sDisciplineCodeCondn);
                            oCriteria.Add(iTLid.ToString());
                            oCriteria.Add(dDuration.ToString());
                            oCriteria.Add(sDisciplineCodeCondnTL);
                            oCriteria.Add(iRId.ToString());
                            oCriteria.Add(iBTActId.ToString());
                            oReplacements.Add(CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ChkResBookForTLOrderLevel8247, oCriteria));
                            oDataSet = new System.Data.DataSet();
                            // Setting oDataSet to null skips the rejection test below, since its
                            // null check then fails.
                            oDataSet = sDisciplineCodeCondn.StartsWith(" AND WTRB.") ? null : oDBManager.GetData(oReplacements, false);

                            if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0 && oDataSet.Tables[0].Rows[0]["IS_VALID"].ToString() != "1")
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ErrOrderResourceBookingExceededLastBookingDate), string.Empty, -1, -1, string.Empty);
                                return eRc;
                            }

                            // The list still holds the order query. Replacing it with an empty
                            // list ensures that only the task query goes into the list sent next.
                            if (oReplacements != null && oReplacements.Count > 0)
                            {
                                oReplacements = new List<string>();
                            }
                            oOptionalFilters = new List<string>();
                            oCriteria = new List<string>();
                            oCriteria.Add(sResourceId);
                            oCriteria.Add(iOrderId.ToString());
                            oCriteria.Add(sDisciplineCodeCondn);
                            oCriteria.Add(iTLid.ToString());
                            oCriteria.Add(dDuration.ToString());
                            // iTaskId takes the sixth position here, matching the task-level
                            // check's nine-criterion layout.
                            oCriteria.Add(iTaskId.ToString());
                            oCriteria.Add(sDisciplineCodeCondnTL);
                            oCriteria.Add(iRId.ToString());
                            oCriteria.Add(iBTActId.ToString());
                            oReplacements.Add(CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ChkResBookForTLWbsTaskLevel8245, oCriteria));
                            oDataSet = new System.Data.DataSet();
                            // Skipped when an order booking matched. Otherwise this runs with the
                            // same fragments and iRId that the order query received.
                            oDataSet = sDisciplineCodeCondn.StartsWith(" AND ORB.") ? null : oDBManager.GetData(oReplacements, false);

                            if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0 && oDataSet.Tables[0].Rows[0]["IS_VALID"].ToString() != "1")
                            {
                                // Reports the task exceeded message, so the user can tell which of
                                // the two checks failed.
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ErrTaskResourceBookingExceededLastBookingDate), string.Empty, -1, -1, string.Empty);
                                return eRc;
                            }
                        }

                    }
                    // WBS TASK AND ORDER GROUP BOOKING
                    if (eTimeBookingMode == CEnumerator.Project.TimeBookingMode.Group)
                    {
                        // Combined view, group mode. The flow is the same as in combined resource
                        // mode. Task group tiers on the WTGB alias run first, and order group
                        // tiers on the ORB alias are the fallback.
                        DataSet oBookingDCheckTaskIdDS = new DataSet();
                        string sDisciplineCodeCondn = string.Empty;
                        string sDisciplineCodeCondnTL = string.Empty;

                        if (iTaskId > 0 && sDeciplnCode.Length > 0 && iActivity > 0)//if any wbsTask id or taskno or activity id found 
                        {
                            oCriteria = new List<string>();
                            oBookingDCheckTaskIdDS = new DataSet();
                            oCriteria.Add(iTaskId.ToString());
                            oCriteria.Add(sResourceId);
                            oCriteria.Add(sDeciplnCode);
                            oCriteria.Add(iActivity.ToString());
                            oCriteria.Add(sDate);
                            oBookingDCheckTaskIdDS = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ErrWBSTaskGrpBookingIdString, oCriteria), false);
                            if (oBookingDCheckTaskIdDS != null && oBookingDCheckTaskIdDS.Tables.Count > 0 && oBookingDCheckTaskIdDS.Tables[0].Rows.Count > 0 && int.TryParse(oBookingDCheckTaskIdDS.Tables[0].Rows[0]["WBS_TASK_GROUP_BOOKING_ID"].ToString(), out iRId) && iRId > 0)
                            {
                                sDisciplineCodeCondn = " AND WTGB.DISCIPLINE_CODE=" + @"N*_NCS_SINGLE_QUOTES_*" + sDeciplnCode + @"*_NCS_SINGLE_QUOTES_*" + string.Empty;
                                sDisciplineCodeCondnTL = " AND TTL.DISCIPLINE_CODE=" + @"N*_NCS_SINGLE_QUOTES_*" + sDeciplnCode + @"*_NCS_SINGLE_QUOTES_*" + string.Empty;
                                sDisciplineCodeCondn = sDisciplineCodeCondn + " AND WTGB.ACTIVITY_ID=" + iActivity;
                                sDisciplineCodeCondnTL = sDisciplineCodeCondnTL + " AND TTL.ACTIVITY_ID=" + iActivity;
                            }
                        }

                        // Discipline-only task group tier, gated on a positive task id like the
                        // others in this block.
                        if (iTaskId > 0 && sDeciplnCode.Length > 0 && sDisciplineCodeCondn.Length == 0)// discipline based booking
                        {
                            oCriteria = new List<string>();
                            oCriteria.Add(iTaskId.ToString());
                            oCriteria.Add(sResourceId);
                            oCriteria.Add(sDeciplnCode);
                            oCriteria.Add("0");
                            oCriteria.Add(sDate);
                            oBookingDCheckTaskIdDS = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ErrWBSTaskGrpBookingIdString, oCriteria), false);
                            if (oBookingDCheckTaskIdDS != null && oBookingDCheckTaskIdDS.Tables.Count > 0 && oBookingDCheckTaskIdDS.Tables[0].Rows.Count > 0 && int.TryParse(oBookingDCheckTaskIdDS.Tables[0].Rows[0]["WBS_TASK_GROUP_BOOKING_ID"].ToString(), out iRId) && iRId > 0)
                            {
                                sDisciplineCodeCondn = " AND WTGB.DISCIPLINE_CODE=" + @"N*_NCS_SINGLE_QUOTES_*" + sDeciplnCode + @"*_NCS_SINGLE_QUOTES_*" + string.Empty;
                                sDisciplineCodeCondnTL = " AND TTL.DISCIPLINE_CODE=" + @"N*_NCS_SINGLE_QUOTES_*" + sDeciplnCode + @"*_NCS_SINGLE_QUOTES_*" + string.Empty;
                            }
                        }

                        if (iTaskId > 0 && iActivity > 0 && sDisciplineCodeCondn.Length == 0)//Task id based booking
                        {
                            oCriteria = new List<string>();
                            oCriteria.Add(iTaskId.ToString());
                            oCriteria.Add(sResourceId);
                            oCriteria.Add(iActivity.ToString());
                            oCriteria.Add(sDate);
                            oBookingDCheckTaskIdDS = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ErrWBSTaskGrpBookingIdResIdisTaskId, oCriteria), false);
                            if (oBookingDCheckTaskIdDS != null && oBookingDCheckTaskIdDS.Tables.Count > 0 && oBookingDCheckTaskIdDS.Tables[0].Rows.Count > 0 && int.TryParse(oBookingDCheckTaskIdDS.Tables[0].Rows[0]["WBS_TASK_GROUP_BOOKING_ID"].ToString(), out iRId) && iRId > 0)
                            {
                                sDisciplineCodeCondn = sDisciplineCodeCondn + " AND WTGB.ACTIVITY_ID=" + iActivity;
                                sDisciplineCodeCondnTL = sDisciplineCodeCondnTL + " AND TTL.ACTIVITY_ID=" + iActivity;
                            }
                        }

                        // General task group tier. A match yields a fragment starting " AND
                        // WTGB.", which later skips the order group query.
                        if (iTaskId > 0 && sDisciplineCodeCondn.Length == 0)
                        {
                            sDisciplineCodeCondn = string.Empty;
                            sDisciplineCodeCondnTL = string.Empty;
                            DataSet oValidateResBkngForTaskIdDS = new DataSet();
                            oCriteria = new List<string>();
                            oCriteria.Add(iTaskId.ToString());
                            oCriteria.Add(sResourceId);
                            oCriteria.Add(sDate);
                            oValidateResBkngForTaskIdDS = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ErrWBSTaskGrpBookingIdTaskId, oCriteria), false);
                            if (oValidateResBkngForTaskIdDS != null && oValidateResBkngForTaskIdDS.Tables.Count > 0 && oValidateResBkngForTaskIdDS.Tables[0].Rows.Count > 0 && int.TryParse(oValidateResBkngForTaskIdDS.Tables[0].Rows[0]["WBS_TASK_GROUP_BOOKING_ID"].ToString(), out iRId) && iRId > 0)
                            {
                                sDisciplineCodeCondn = " AND WTGB.DISCIPLINE_CODE IS NULL AND ISNULL(WTGB.ACTIVITY_ID,0)=0 ";
                                sDisciplineCodeCondnTL = string.Empty;
                            }
                        }
                        // Order group fallback, reached only when no task group booking matched.
                        // It uses the ORB alias and ORDER_GROUP_BOOKING_ID, as at level 0.
                        if (sDisciplineCodeCondn.Length == 0)
                        {
                            sDisciplineCodeCondn = string.Empty;
                            sDisciplineCodeCondnTL = string.Empty;

                            if (sDeciplnCode.Length > 0 && iActivity > 0)//if any wbsTask id or taskno or activity id found 
                            {
                                oCriteria = new List<string>();
                                oBookingDCheckTaskIdDS = new DataSet();
                                oCriteria.Add(iOrderId.ToString());
                                oCriteria.Add(sResourceId);
                                oCriteria.Add(sDeciplnCode);
                                oCriteria.Add(iActivity.ToString());
                                oCriteria.Add(sDate);
                                oBookingDCheckTaskIdDS = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ErrOrderGrpBookingIdString, oCriteria), false);
                                if (oBookingDCheckTaskIdDS != null && oBookingDCheckTaskIdDS.Tables.Count > 0 && oBookingDCheckTaskIdDS.Tables[0].Rows.Count > 0 && int.TryParse(oBookingDCheckTaskIdDS.Tables[0].Rows[0]["ORDER_GROUP_BOOKING_ID"].ToString(), out iRId) && iRId > 0)
                                {
                                    // The order group fragments use ORB. That is the prefix the
                                    // task group query below is skipped on.
                                    sDisciplineCodeCondn = " AND ORB.DISCIPLINE_CODE=" + @"N*_NCS_SINGLE_QUOTES_*" + sDeciplnCode + @"*_NCS_SINGLE_QUOTES_*" + string.Empty;
                                    sDisciplineCodeCondnTL = " AND TTL.DISCIPLINE_CODE=" + @"N*_NCS_SINGLE_QUOTES_*" + sDeciplnCode + @"*_NCS_SINGLE_QUOTES_*" + string.Empty;
                                    sDisciplineCodeCondn = sDisciplineCodeCondn + " AND ORB.ACTIVITY_ID=" + iActivity;
                                    sDisciplineCodeCondnTL = sDisciplineCodeCondnTL + " AND TTL.ACTIVITY_ID=" + iActivity;
                                }
                            }
                            if (sDeciplnCode.Length > 0 && sDisciplineCodeCondn.Length == 0)// discipline based booking
                            {
                                oCriteria = new List<string>();
                                oCriteria.Add(iOrderId.ToString());
                                oCriteria.Add(sResourceId);
                                oCriteria.Add(sDeciplnCode);
                                oCriteria.Add("0");
                                oCriteria.Add(sDate);
                                oBookingDCheckTaskIdDS = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ErrOrderGrpBookingIdString, oCriteria), false);
                                if (oBookingDCheckTaskIdDS != null && oBookingDCheckTaskIdDS.Tables.Count > 0 && oBookingDCheckTaskIdDS.Tables[0].Rows.Count > 0 && int.TryParse(oBookingDCheckTaskIdDS.Tables[0].Rows[0]["ORDER_GROUP_BOOKING_ID"].ToString(), out iRId) && iRId > 0)
                                {
                                    sDisciplineCodeCondn = " AND ORB.DISCIPLINE_CODE=" + @"N*_NCS_SINGLE_QUOTES_*" + sDeciplnCode + @"*_NCS_SINGLE_QUOTES_*" + string.Empty;
                                    sDisciplineCodeCondnTL = " AND TTL.DISCIPLINE_CODE=" + @"N*_NCS_SINGLE_QUOTES_*" + sDeciplnCode + @"*_NCS_SINGLE_QUOTES_*" + string.Empty;
                                }
                            }
                            if (iActivity > 0 && sDisciplineCodeCondn.Length == 0)//Task id based booking
                            {
                                oCriteria = new List<string>();
                                oCriteria.Add(iOrderId.ToString());
                                oCriteria.Add(sResourceId);
                                oCriteria.Add(iActivity.ToString());
                                oCriteria.Add(sDate);
                                oBookingDCheckTaskIdDS = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ErrOrderGrpBookingIdResIdisTaskId, oCriteria), false);
                                if (oBookingDCheckTaskIdDS != null && oBookingDCheckTaskIdDS.Tables.Count > 0 && oBookingDCheckTaskIdDS.Tables[0].Rows.Count > 0 && int.TryParse(oBookingDCheckTaskIdDS.Tables[0].Rows[0]["ORDER_GROUP_BOOKING_ID"].ToString(), out iRId) && iRId > 0)
                                {
                                    sDisciplineCodeCondn = sDisciplineCodeCondn + " AND ORB.ACTIVITY_ID=" + iActivity;
                                    sDisciplineCodeCondnTL = sDisciplineCodeCondnTL + " AND TTL.ACTIVITY_ID=" + iActivity;
                                }
                            }
                            if (sDisciplineCodeCondn.Length == 0)
                            {
                                sDisciplineCodeCondn = string.Empty;
                                sDisciplineCodeCondnTL = string.Empty;
                                DataSet oValidateResBkngForTaskIdDS1 = new DataSet();
                                oCriteria = new List<string>();
                                oCriteria.Add(iOrderId.ToString());
                                oCriteria.Add(sResourceId);
                                oCriteria.Add(sDate);
                                oValidateResBkngForTaskIdDS1 = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ErrOrderGrpBookingIdTaskId, oCriteria), false);
                                if (oValidateResBkngForTaskIdDS1 != null && oValidateResBkngForTaskIdDS1.Tables.Count > 0 && oValidateResBkngForTaskIdDS1.Tables[0].Rows.Count > 0 && int.TryParse(oValidateResBkngForTaskIdDS1.Tables[0].Rows[0]["ORDER_GROUP_BOOKING_ID"].ToString(), out iRId) && iRId > 0)
                                {
                                    sDisciplineCodeCondn = " AND ORB.DISCIPLINE_CODE IS NULL AND ISNULL(ORB.ACTIVITY_ID,0)=0 ";
                                    sDisciplineCodeCondnTL = string.Empty;
                                }
                            }
                        }
                        // Reached only when neither a task group booking nor an order group
                        // booking matched.
                        if (sDisciplineCodeCondn.Length == 0)
                        {
                            oCriteria = new List<string>();
                            oCriteria.Add(sTlUser);
                            oCriteria.Add(iOrderId.ToString());
                            oCriteria.Add(iTaskId.ToString());
                            string sSQLRB = CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ChkTimeSheetUserMappedInOEtOTOrRB, oCriteria);
                            DataSet oDataSetRB = new DataSet();
                            oDataSetRB = oDBManager.GetData(sSQLRB, false);
                            if (oDataSetRB != null && oDataSetRB.Tables.Count > 0 && oDataSetRB.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(oDataSetRB.Tables[0].Rows[0]["CNT"].ToString(), out iCountNonMileStTLs);
                            }
                            if (iCountNonMileStTLs == 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ErrOrderORTaskResourceBookingInsufficient), string.Empty, -1, -1, string.Empty);
                                return eRc;
                            }
                            if (iValidateUserInWRB == 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ErrOrderResourceBookingShouldNotBeBelow), string.Empty, -1, -1, string.Empty);
                                return eRc;
                            }
                        }


                        // Group capacity checks follow the same prefix rule as resource mode. Here
                        // WTGB marks a task booking and ORB an order booking; an empty fragment
                        // runs both queries.
                        if (iValidateRB == 1)
                        {
                            oReplacements = new List<string>();
                            oOptionalFilters = new List<string>();
                            oCriteria = new List<string>();
                            oCriteria.Add(sResourceId);
                            oCriteria.Add(iOrderId.ToString());
                            oCriteria.Add(sDisciplineCodeCondn);
                            oCriteria.Add(iTLid.ToString());
                            oCriteria.Add(dDuration.ToString());
                            oCriteria.Add(sDisciplineCodeCondnTL);
                            oCriteria.Add(iRId.ToString());
                            oCriteria.Add(iBTActId.ToString());
                            oReplacements.Add(CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ChkGrpBookForTLOrderLevel8247, oCriteria));
                            oDataSet = new System.Data.DataSet();
                            // The order group query is skipped when a task group booking matched.
                            oDataSet = sDisciplineCodeCondn.StartsWith(" AND WTGB.") ? null : oDBManager.GetData(oReplacements, false);

                            if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0 && oDataSet.Tables[0].Rows[0]["IS_VALID"].ToString() != "1")
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ErrOrderGroupBookingExceededLastBookingDate), string.Empty, -1, -1, string.Empty);
                                return eRc;
                            }

                            // Same reset as in resource mode, here through the LINQ Count()
                            // extension. For a list, that gives the same number as its Count
                            // property.
                            if (oReplacements != null && oReplacements.Count() > 0)
                            {
                                oReplacements = new List<string>();
                            }
                            oOptionalFilters = new List<string>();
                            oCriteria = new List<string>();
                            oCriteria.Add(sResourceId);
                            oCriteria.Add(iOrderId.ToString());
                            oCriteria.Add(sDisciplineCodeCondn);
                            oCriteria.Add(iTLid.ToString());
                            oCriteria.Add(dDuration.ToString());
                            oCriteria.Add(iTaskId.ToString());
                            oCriteria.Add(sDisciplineCodeCondnTL);
                            oCriteria.Add(iRId.ToString());
                            oCriteria.Add(iBTActId.ToString());
                            oReplacements.Add(CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ChkGrpBookForTLWbsTaskLevel8245, oCriteria));
                            oDataSet = new System.Data.DataSet();
                            // The task group query is skipped when an order group booking matched.
                            // It runs when no booking matched at all.
                            oDataSet = sDisciplineCodeCondn.StartsWith(" AND ORB.") ? null : oDBManager.GetData(oReplacements, false);

                            if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0 && oDataSet.Tables[0].Rows[0]["IS_VALID"].ToString() != "1")
                            {
                                // A failure reports the task group exceeded message.
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ErrTaskGroupBookingExceededLastBookingDate), string.Empty, -1, -1, string.Empty);
                                return eRc;
                            }
                        }
                    }
                }
                // Reached when every applicable check passed, or when the booking level or mode
                // matched no branch.
                eRc = CEnumerator.ReturnCode.Sucess;
            }
            catch (Exception ex)
            {
                // Any exception raised in the try ends here, including the one thrown for a
                // non-positive order id, a null discipline code, or a database failure. Its
                // message becomes the single criterion of the ErrChkTimeSheet message. eRc remains
                // Error, and the exception is not rethrown.
                oCriteria = new List<string>();
                oCriteria.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetCodes.ErrChkTimeSheet, oCriteria), string.Empty, -1, -1, string.Empty);
            }
            finally
            {
                // Closes the diagnostics with the Finallly trigger, after every return inside the
                // try as well as after the catch. The object references are then dropped.
                oDgn.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finallly);
                oDgn = null;
                oDataSet = null;
                oCriteria = null;
                oDBManager = null;
                oReplacements = null;
            }

            // Reached only after the try completes or the catch runs. It returns Sucess in the
            // first case and Error in the second.
            return eRc;
        }
    }
}
