/*
 * More CUtility members working on the shared moBaton context. They cover setting or creating a
 * guest password from an authentication ID and one-time password, copying publish access between
 * folders, day, week or month bounds from a database calendar with local fallbacks, a zone's base
 * UTC offset as text, rounding chosen response fields, and reading module license details. Every
 * method except StartOfWeek and EndOfWeek logs BeginMethod, and logs EndMethod in finally. Caught
 * exceptions become BusinessLogic message 1 carrying the exception text, except in
 * ManagePrecission, which rethrows.
 */
using Wrench_Shared;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Utilities;
using Wrench_MessageBank;
using System.Net.Mail;
using Wrench_SQLBank;
using System.Windows;
using System.Windows.Forms;
using Wrench_DataContract.Utilities;
using System.Net.Mime;
using Microsoft.Exchange.WebServices.Data;
using System.Data.OleDb;
using System.Globalization;

namespace PelvaNix
{
    #region Public Methods
    public partial class CUtility
    {
        #region Properties
        #endregion     
        #region GetNextYearId
        #region "Manage" Methods
        /// <summary>
        /// Generated Guest password
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode CreateGuestPassword(OTPAuthentication oCreateGuestPassword)
        {

            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            List<string> lsMsg = null;
            List<string> asParam7 = null;
            List<string> lsQueries = null;
            CDBManager iDB = null;
            DataSet oDsUser = null;
            DataSet oDS = null;
            // InvalidCredentials also serves as the general failure result. Every early return and
            // the catch leave it in place, and only the last step of the try sets AllOk.
            CEnumerator.ReturnCode iRet = Wrench_Shared.CEnumerator.ReturnCode.InvalidCredentials;
            CTools oTools = null;
            List<SQL> lstSQL = null;
            string sSQL = string.Empty;
            string sSetQry = string.Empty;
            int iGuestUserId = -1;
            DataSet oDs = null;
            int iObject = -1;
            try
            {
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.BeginMethod);

                //Check request 
                if (oCreateGuestPassword is null)
                {
                    // A null request adds BusinessLogic message 2 and returns before any database
                    // work.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BusinessLogic, 2), CMessage.SILENT, CMessage.UNASSIGNED, CMessage.UNASSIGNED, string.Empty, 1, null, CEnumerator.MessageType.Error);
                    return iRet;
                }

                // The validator's ReturnCode is compared by its numeric value. -1 stops here, and
                // any other value lets the method continue.
                if (Convert.ToInt32(ValidateCreateGuestPassword(oCreateGuestPassword)) == -1)
                {
                    return iRet;
                }

                iDB = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                asParam7 = new List<string>();
                asParam7.Add(oCreateGuestPassword.AUTHENTICATION_ID);
                asParam7.Add(oCreateGuestPassword.OTP);

                lstSQL = new List<SQL>();
                // Query 274 runs with AUTHENTICATION_ID and OTP in that order. No matching row
                // returns InvalidCredentials without a message of its own.
                lstSQL.Add(new SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.BusinessLogic, 274), Parameter = asParam7 });
                lsQueries = new List<string>();
                oDS = new DataSet();
                oDS = iDB.GetData(lstSQL);

                if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0)
                {
                    // A missing or DBNull GUEST_USER_ID becomes 0 through TryParse and selects the
                    // create branch. A positive ID takes the update branch, which changes only
                    // that guest's password.
                    Int32.TryParse(oDS.Tables[0].Rows[0]["GUEST_USER_ID"].ToString(), out iGuestUserId);

                    if (iGuestUserId > 0)
                    {
                        oDsUser = new DataSet();
                        // PASSWORD and LAST_EDITED_ON, set to the current time from
                        // CTools.GetDate, become a SET clause through GetSetStatement with
                        // moBaton.clientTimeZone. Security query 1008 takes that clause and the
                        // guest user ID. The statement is only queued here and runs after the
                        // branch.
                        CSQLManager.MakeParm(ref oDsUser, "PASSWORD", CEnumerator.DBManager.DataTypes.clsString, oCreateGuestPassword.PASSWORD);
                        CSQLManager.MakeParm(ref oDsUser, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.clsDate, oTools.GetDate(CEnumerator.TimeAccuracy.CurrentTime));
                        sSetQry = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsUser);
                        asParam7 = new List<string>();
                        asParam7.Add(sSetQry);
                        asParam7.Add(iGuestUserId.ToString());
                        lsQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.Security, 1008, asParam7));
                    }
                    else
                    {
                        // The object ID and type come from the request when supplied, and
                        // otherwise from the matched row, so a caller can override the stored
                        // values.
                        if (oCreateGuestPassword.OBJECT_ID != null)
                        {
                            iObject = oCreateGuestPassword.OBJECT_ID.Value;
                        }
                        else
                        {
                            iObject = Convert.ToInt32(oDS.Tables[0].Rows[0]["OBJECT_ID"]);
                        }

                        if (oCreateGuestPassword.OBJECT_TYPE != null)
                        {
                            CSQLManager.MakeParm(ref oDs, "OBJECT_TYPE",
                                 CEnumerator.DBManager.DataTypes.clsInt, oCreateGuestPassword.OBJECT_TYPE.ToString());

                        }
                        else
                        {
                            CSQLManager.MakeParm(ref oDs, "OBJECT_TYPE",
                                CEnumerator.DBManager.DataTypes.clsInt, oDS.Tables[0].Rows[0]["OBJECT_TYPE"].ToString());
                        }

                        // The same rule is applied again with ?? to get an int for the cast to
                        // CEnumerator.Objects. Convert.ToInt32 throws on a DBNull column, which
                        // lands in the catch.
                        int iObjectType = oCreateGuestPassword.OBJECT_TYPE ?? Convert.ToInt32(oDS.Tables[0].Rows[0]["OBJECT_TYPE"]);

                        //Create Authentication
                        if (Convert.ToInt32(CreateGuestAuthentication(iObject, (CEnumerator.Objects)
                            iObjectType, oCreateGuestPassword.AUTHENTICATION_ID, oCreateGuestPassword.PASSWORD)) == -1)
                        {
                            // A -1 result ends the method with InvalidCredentials. On success
                            // nothing is queued, so the ExecuteSQL step below is skipped.
                            return iRet;
                        }
                    }

                }
                else
                {
                    return iRet;
                }

                // Only the existing-guest path queues a statement. A numeric -1 from ExecuteSQL
                // means failure.
                if (lsQueries.Count > 0)
                {
                    if (Convert.ToInt32(iDB.ExecuteSQL(lsQueries)) == -1)
                    {
                        return iRet;
                    }
                }

                iRet = Wrench_Shared.CEnumerator.ReturnCode.AllOk;
            }
            catch (Exception ex)
            {
                lsMsg = new List<string>();
                lsMsg.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BusinessLogic, 1, lsMsg), CMessage.SILENT, CMessage.UNASSIGNED, CMessage.UNASSIGNED, string.Empty, 1, null, CEnumerator.MessageType.Error);
                iRet = Wrench_Shared.CEnumerator.ReturnCode.InvalidCredentials;
            }
            finally
            {
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EndMethod);
                oDiag = null;
                lsMsg = null;
                iDB = null;
                asParam7 = null;
                lsQueries = null;
            }
            return iRet;
        }

        /// <summary>
        /// Publish view to other roles.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode ManagePublishView(int iFolderId, int iNewFolderId)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iRet = Wrench_Shared.CEnumerator.ReturnCode.InvalidCredentials;
            CDBManager iDB = null;
            int iNewId = -1;
            int iCount = -1;
            DataSet ousDS = null;
            List<string> lsMsg = null;
            List<string> asParamCount = null;
            List<string> asParam6 = null;
            List<SQL> lstSQL = null;
            string sSQL = string.Empty;
            try
            {
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.BeginMethod);
                iDB = new CDBManager(ref moBaton);

                // Both folder IDs must be 1 or more; otherwise message 2 is added and nothing is
                // read or written.
                if (iFolderId < 1 || iNewFolderId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BusinessLogic, 2), CMessage.SILENT, CMessage.UNASSIGNED,
                            CMessage.UNASSIGNED, string.Empty, 1, null, CEnumerator.MessageType.Error);
                    return iRet;
                }

                asParam6 = new List<string>();
                iDB = new CDBManager(ref moBaton);
                CTools oTools = new CTools(ref moBaton);
                lstSQL = new List<SQL>();
                asParamCount = new List<string>();
                asParamCount.Add(iFolderId.ToString());
                asParamCount.Add(iNewFolderId.ToString());

                // Query 278 is given the source folder ID and then the target folder ID, and its
                // result is read for a COUNT column.
                lstSQL.Add(new SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.BusinessLogic, 278), Parameter = asParamCount });
                ousDS = new DataSet();
                ousDS = iDB.GetData(lstSQL);

                if (ousDS != null && ousDS.Tables.Count > 0 && ousDS.Tables[0].Rows.Count > 0)
                {
                    // COUNT is passed as the second argument of GetNextId, where CreateCache
                    // passes 1. The returned ID goes into query 3015 with the login name, the
                    // target folder and the source folder, in that order.
                    Int32.TryParse(ousDS.Tables[0].Rows[0]["COUNT"].ToString(), out iCount);
                    iNewId = GetNextId(CEnumerator.Utilities.Identifiers.ModuleAccessControlPublish, iCount);

                    asParamCount = new List<string>();
                    asParamCount.Add(iNewId.ToString());
                    asParamCount.Add(moBaton.msLoginName);
                    asParamCount.Add(iNewFolderId.ToString());
                    asParamCount.Add(iFolderId.ToString());

                    asParam6 = new List<string>();
                    asParam6.Add(CSQLManager.GetSQL(CEnumerator.Modules.BusinessLogic, 3015, asParamCount));

                    if (Convert.ToInt32(iDB.ExecuteSQL(asParam6)) == -1)
                    {
                        return iRet;
                    }
                }

                // AllOk is also returned when query 278 found no rows and nothing was written.
                iRet = Wrench_Shared.CEnumerator.ReturnCode.AllOk;
            }

            catch (Exception e)
            {
                lsMsg = new List<string>();
                lsMsg.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BusinessLogic, 1, lsMsg), CMessage.SILENT, CMessage.UNASSIGNED,
                        CMessage.UNASSIGNED, string.Empty, 1, null, CEnumerator.MessageType.Error);
                iRet = Wrench_Shared.CEnumerator.ReturnCode.InvalidCredentials;
            }

            finally
            {
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EndMethod);
                oDiag = null;
                iDB = null;
                asParamCount = null;
                asParam6 = null;
                lsMsg = null;
                ousDS = null;
                lstSQL = null;
            }

            return iRet;
        }

        /// <summary>
        /// Gets the start and end of the calendar period that holds the given date.
        /// </summary>
        /// <param name="iFilter"> 1 = day , 2 = week, 3= month</param>
        public Wrench_Shared.CEnumerator.ReturnCode GetCalenderStartEnd(int iOrderId, DateTime dtDate, int iFilter,
                            ref DateTime dtFrom, ref DateTime dtTo)
        {
            Wrench_Shared.CEnumerator.ReturnCode iRet = Wrench_Shared.CEnumerator.ReturnCode.InvalidCredentials;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager iDB;
            List<string> lsMsg = null;
            string sSQl = string.Empty;
            DataSet oDSTemp;
            int iCalendar = 0;
            List<string> asParam = null;
            DataSet ousDS = new DataSet();

            try
            {
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.BeginMethod);
                // The time of day is dropped, so the lookups and fallbacks all start from midnight
                // of the given date.
                dtDate = dtDate.Date;
                iDB = new CDBManager(ref moBaton);
                oDSTemp = new DataSet();
                CSQLManager.MakeParm(ref oDSTemp, "ORDER_ID", CEnumerator.DBManager.DataTypes.clsInt, iOrderId.ToString());

                // The calendar comes from the order's ORDER_MASTER row. If that gives 0 or less,
                // the CALENDAR_ID from SYS_CONFIG is used. With no calendar at all, only the local
                // fallbacks below apply.
                iDB.GetFieldValue<Int32>("ORDER_MASTER", "CALENDAR_ID", ref iCalendar, oDSTemp);

                if (iCalendar <= 0)
                {
                    iDB.GetFieldValue<Int32>("SYS_CONFIG", "CALENDAR_ID", ref iCalendar);
                }

                if (iCalendar > 0)
                {
                    asParam = new List<string>();
                    asParam.Add(iCalendar.ToString());
                    // The date is written with the invariant culture as yyyy/MM/dd, so the query
                    // text does not depend on the server's culture. Filters 1, 2 and 3 select
                    // queries 279, 280 and 281.
                    asParam.Add(dtDate.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture));

                    if (iFilter == 1)
                    {
                        //Day
                        sSQl = CSQLManager.GetSQL(CEnumerator.Modules.BusinessLogic, 279, asParam);
                    }

                    else if (iFilter == 2)
                    {
                        //Week
                        sSQl = CSQLManager.GetSQL(CEnumerator.Modules.BusinessLogic, 280, asParam);
                    }

                    else if (iFilter == 3)
                    {
                        //Month
                        sSQl = CSQLManager.GetSQL(CEnumerator.Modules.BusinessLogic, 281, asParam);
                    }

                    ousDS = iDB.GetData(sSQl);

                    if (ousDS != null && ousDS.Tables.Count > 0 && ousDS.Tables[0].Rows.Count > 0)
                    {
                        // TryParse sets the bound to MinValue when a column is empty or
                        // unparsable, which brings on the fallback below.
                        DateTime.TryParse(ousDS.Tables[0].Rows[0]["FROM_DATE"].ToString(), out dtFrom);
                        DateTime.TryParse(ousDS.Tables[0].Rows[0]["TO_DATE"].ToString(), out dtTo);
                    }
                }

                // The fallback runs when either bound is still MinValue.
                if (dtFrom == DateTime.MinValue || dtTo == DateTime.MinValue)
                {
                    if (iFilter == 1)
                    {
                        //Day
                        dtFrom = dtDate;
                        // Day: from midnight to 23:59:59 of the same date.
                        dtTo = dtDate.AddHours(23).AddMinutes(59).AddSeconds(59);
                    }

                    else if (iFilter == 2)
                    {
                        //Week
                        dtFrom = StartOfWeek(dtDate, DayOfWeek.Sunday);
                        // Week: from Sunday to Saturday around the date, both at midnight. A
                        // Wednesday gives the Sunday three days before and the Saturday three days
                        // after.
                        dtTo = EndOfWeek(dtDate, DayOfWeek.Saturday);
                    }

                    else if (iFilter == 3)
                    {
                        //Month
                        dtFrom = Convert.ToDateTime(dtDate.Year.ToString() + "/" + dtDate.Month.ToString() + "/" + "01");
                        // Month: dtFrom is parsed from a year/month/01 string, and dtTo is the day
                        // before the first of the next month, at midnight. The 15th of a 30-day
                        // month gives the 1st and the 30th.
                        dtTo = dtFrom.AddMonths(1).AddDays(-1);
                    }
                }

                // AllOk is returned whenever no exception occurs, including an iFilter outside 1
                // to 3, where dtFrom and dtTo are left as they were.
                iRet = Wrench_Shared.CEnumerator.ReturnCode.AllOk;
            }

            catch (Exception e)
            {
                lsMsg = new List<string>();
                lsMsg.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BusinessLogic, 1, lsMsg), CMessage.SILENT, CMessage.UNASSIGNED,
                        CMessage.UNASSIGNED, string.Empty, 1, null, CEnumerator.MessageType.Error);
            }

            finally
            {
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EndMethod);
                oDiag = null;
                iDB = null;
                asParam = null;
                lsMsg = null;
            }
            return iRet;
        }

        /// <summary>
        /// Gets the first day of the week that holds the given date.
        /// </summary>
        public DateTime StartOfWeek(DateTime dtFrom, DayOfWeek startOfWeek)
        {
            // Subtracting DayOfWeek values gives -6 to 6, and adding 7 then taking % 7 turns that
            // into 0 to 6 days since the start day. A Wednesday (3) with Sunday (0) gives (7 + 3)
            // % 7 = 3, so three days back. A Sunday gives 0 and returns itself.
            int diff = (7 + (dtFrom.DayOfWeek - startOfWeek)) % 7;
            return dtFrom.AddDays(-1 * diff).Date;
        }
        /// <summary>
        /// Gets the last day of the week that holds the given date.
        /// </summary>
        public DateTime EndOfWeek(DateTime dtTo, DayOfWeek EndOfWeek)
        {
            // This counts forward to the end day the same way. A Wednesday with Saturday (6) gives
            // (7 + 3) % 7 = 3 days ahead, and a Saturday gives 0. .Date makes the result midnight.
            int diff = (7 + (EndOfWeek - dtTo.DayOfWeek)) % 7;
            return dtTo.AddDays(diff).Date;
        }

        public string GetUTCOffsetValue(string sTimeZoneId)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            List<string> lsMsg = null;

            string sUTCOffSetValue = string.Empty;
            try
            {
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.BeginMethod);
                // BaseUtcOffset ignores daylight saving. TimeSpan.ToString gives hh:mm:ss, with a
                // minus sign only for negative offsets, as in 05:30:00 or -05:00:00. An unknown ID
                // or a null ID throws, and the catch then returns the empty string.
                sUTCOffSetValue = TimeZoneInfo.FindSystemTimeZoneById(sTimeZoneId).BaseUtcOffset.ToString().Trim();

                // A non-negative offset gets a plus sign, and the text is then cut to six
                // characters, which drops the seconds. 05:30:00 becomes +05:30, -05:00:00 becomes
                // -05:00, and a zero offset gives +00:00.
                if (!sUTCOffSetValue.StartsWith("-") && !sUTCOffSetValue.StartsWith("+"))
                {
                    sUTCOffSetValue = "+" + sUTCOffSetValue;
                }

                if (sUTCOffSetValue.Length > 6)
                {
                    sUTCOffSetValue = sUTCOffSetValue.Substring(0, 6);
                }
            }

            catch (Exception e)
            {
                lsMsg = new List<string>();
                lsMsg.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BusinessLogic, 1, lsMsg), CMessage.SILENT, CMessage.UNASSIGNED,
                        CMessage.UNASSIGNED, string.Empty, 1, null, CEnumerator.MessageType.Error);
            }

            finally
            {
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EndMethod);
                oDiag = null;
                lsMsg = null;
            }
            return sUTCOffSetValue;
        }

        /// <summary>
        /// To manage Precision
        /// </summary>
        public void ManagePrecission(DataResponse oResponse, Int32 iPrecision, Dictionary<string, List<string>> dsTables)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager iDB = new CDBManager(ref moBaton);
            List<List<BaseDataType>> itemsList = null;
            List<string> asFields = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginMethod);

                // Only tables of oResponse.DataList whose name is a key in dsTables are touched,
                // and in each of them only the field names listed under that key.
                for (Int32 i = 0; i < oResponse.DataList.Values.Count; i++)
                {
                    var table = oResponse.DataList.ElementAt(i);

                    if (dsTables.Keys.Contains(table.Key))
                    {
                        asFields = dsTables[table.Key];
                        itemsList = table.Value;

                        for (Int32 j = 0; j < asFields.Count; j++)
                        {
                            string FieldName = asFields[j];
                            // The query flattens the table's nested lists and keeps every item
                            // whose FieldName matches exactly.
                            List<BaseDataType> itemsList1 = (from tables in itemsList
                                                             from rows in tables
                                                             where rows.FieldName.Equals(FieldName)
                                                             select rows).ToList();

                            // Every value other than null and DBNull is cast to decimal and
                            // rounded with Math.Round's default banker's rounding. At precision 2,
                            // 2.345 becomes 2.34 and 2.355 becomes 2.36. An iPrecision outside 0
                            // to 28 makes Math.Round throw.
                            if (itemsList1 != null)
                            {
                                // A field's Value is dynamic and an empty column comes back null: both are compared as objects.
                                itemsList1.ForEach(x => x.Value = ((object)x.Value != DBNull.Value && (object)x.Value != null) ?
                                                    Math.Round((decimal)x.Value, iPrecision) : x.Value);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is rethrown as a new Exception whose message is the full text of
                // the original, stack trace included, and no message is added to moBaton.Messages.
                throw new Exception(ex.ToString());
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndMethod);
                oDiag = null;
            }
        }
        #endregion

        #region Read Methods
        /// <summary>
        /// Module license details
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode GetModuleLicenseDetails(DataRequest oDataRequest, ref DataResponse oDataResponse)
        {
            Wrench_Shared.CEnumerator.ReturnCode iRet = Wrench_Shared.CEnumerator.ReturnCode.InvalidCredentials;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager iDB = null;
            CUtility oUtility = null;
            List<string> lsMsg = null;
            List<string> sParams = null;
            Dictionary<string, string> odictSQL = null;
            DataSet ousds = null;
            string sWhereCond = string.Empty;
            string sLicensedModules = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.BeginMethod);


                if (oDataRequest is null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BusinessLogic, 2), CMessage.SILENT, CMessage.UNASSIGNED, CMessage.UNASSIGNED, string.Empty, 1, null, CEnumerator.MessageType.Error);
                    // A null request also sets ProcessStatus on the message collection to -1.
                    moBaton.Messages.ProcessStatus = -1;
                    return iRet;
                }

                // A second CUtility sharing the same moBaton builds the filter text, and only for
                // a non-empty filter list.
                oUtility = new CUtility(ref moBaton);
                iDB = new CDBManager(ref moBaton);

                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    sWhereCond = oUtility.MakeFilterCondition(oDataRequest.filterCriteria);
                }

                if (sWhereCond.Length > 0)
                {
                    // A non-empty condition is wrapped as AND ( ... ) and passed to query 300 as
                    // its second parameter.
                    sWhereCond = " AND " + "( " + sWhereCond + " )";
                }

                CAccessControl oModuleLicense = new CAccessControl(ref moBaton);

                // The method's return code comes from ReadModuleLicenseDetails. The later module
                // query does not change it, though an exception sets InvalidCredentials.
                iRet = oModuleLicense.ReadModuleLicenseDetails(ref ousds);

                if (ousds != null && ousds.Tables.Count > 0 && ousds.Tables[0].Rows.Count > 0)
                {
                    // Only LICENSED_MODULES from the first row is used. With no row, an empty
                    // string is passed as the first parameter of query 300.
                    sLicensedModules = ousds.Tables[0].Rows[0]["LICENSED_MODULES"].ToString();
                }

                odictSQL = new Dictionary<string, string>();
                sParams = new List<string>();
                sParams.Add(sLicensedModules);
                sParams.Add(sWhereCond);
                // The results are ordered by MODULE_NAME ascending and stored under
                // MODULE_DETAILS. They replace the response's DataList, so oDataResponse must not
                // be null.
                odictSQL.Add("MODULE_DETAILS", CSQLManager.MakeOrder(CSQLManager.GetSQL(CEnumerator.Modules.BusinessLogic, 300, sParams), "MODULE_NAME", CEnumerator.DBManager.OrderBy.clsAscending));

                oDataResponse.DataList = iDB.GetData(odictSQL).DataList;


            }
            catch (Exception ex)
            {
                lsMsg = new List<string>();
                lsMsg.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BusinessLogic, 1, lsMsg), CMessage.SILENT, CMessage.UNASSIGNED, CMessage.UNASSIGNED, string.Empty, 1, null, CEnumerator.MessageType.Error);
                iRet = Wrench_Shared.CEnumerator.ReturnCode.InvalidCredentials;
            }
            finally
            {
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EndMethod);
                oDiag = null;
                iDB = null;
                lsMsg = null;
                sParams = null;
                odictSQL = null;
                oUtility = null;
            }

            return iRet;
        }
        #endregion
        #endregion

        #region Private Methods
        #endregion
    }

    #endregion
}
