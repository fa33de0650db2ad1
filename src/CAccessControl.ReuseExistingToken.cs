/*
 * Reuses existing tokens, checks idle time, validates license data, writes user log rows and
 * extends a login with a user id lookup, all for the partial CAccessControl class. Every method
 * shares moBaton: it feeds CDiagnostics, which is traced in at the start and traced out in a
 * finally block, and it collects messages for the caller. Queries are fetched from CSQLManager by
 * module and number, or built from a table name and a parameter DataSet, and then run through a
 * CDBManager created on the same baton. Each catch block turns an exception into a FAILURE message
 * on moBaton rather than letting it escape.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_DataContract.Utilities;
using PelvaNix;

namespace PelvaNix
{
    public partial class CAccessControl
    {
        /// <summary>
        /// Accepts an existing token only if the login name inside it matches sLoginName, a
        /// database lookup with the name and password returns a row with a nonzero LOGIN_COUNT, and
        /// ManageLogin does not report APP_FAILURE. rsLoginID is filled from the token by
        /// GetTokenValues and reset to empty on each rejection after that point. Messages added
        /// once the count at the top of the try block is taken are removed again in finally, so the
        /// caller gets only the return code.
        /// </summary>
        public CEnumerator.ReturnCode ReuseExistingToken(string sToken, string sLoginName,
            string sPassword, ref string rsLoginID)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDsExisting = null;
            List<string> loParam = null;

            // Starts as APP_FAILURE so that every early return reports failure, and only the last
            // step of the try block changes it to APP_SUCCESS.
            CEnumerator.ReturnCode RetVal = CEnumerator.ReturnCode.APP_FAILURE;
            Boolean LoginAlreadyUsed = false;
            string sExMachName = string.Empty;
            string sExIPAddress = string.Empty;
            string sExLoginName = string.Empty;
            string sExTimeZoneId = string.Empty;
            int iFinalMessageCount = 0;
            int iInitialMessageCount = 0;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.enTraceIn);
                // A token or login name that is blank after trimming is rejected here, before the
                // message count is taken and before rsLoginID is touched.
                if (sToken.Trim().Length == 0 || sLoginName.Trim().Length == 0)
                {

                    return RetVal;
                }

                // Taken before any call that can add messages, so finally knows which entries this
                // method added and can remove them.
                iInitialMessageCount = moBaton.Messages.Count;
                GetTokenValues(sToken, ref sExMachName, ref sExIPAddress,
                    ref rsLoginID, ref sExLoginName, ref sExTimeZoneId);

                // The names are compared after trimming and upper-casing, so " alice" in the token
                // matches "ALICE" passed by the caller.
                if (sExLoginName.ToUpper().Trim() != sLoginName.ToUpper().Trim())
                {
                    rsLoginID = string.Empty;
                    return RetVal;
                }


                CDBManager oDBManager = new CDBManager(ref moBaton);

                oDsExisting = new DataSet();
                loParam = new List<string>();
                loParam.Add(sLoginName);
                loParam.Add(sPassword);
                // Query 11 of the BACK_END module is filled with the login name and the password,
                // in that order, and its first table decides whether the login may reuse the
                // token.
                oDsExisting = oDBManager.GetData(
                    CSQLManager.GetSQL(CEnumerator.Modules.BACK_END, 11, loParam), false);

                if (oDsExisting == null || oDsExisting.Tables.Count < 1)
                {
                    rsLoginID = string.Empty;
                    return RetVal;
                }
                if (oDsExisting.Tables[0].Rows.Count < 1)
                {
                    rsLoginID = string.Empty;
                    return RetVal;
                }
                // LOGIN_COUNT is compared as text, so only the exact string "0" counts as no
                // logins; a null value gives an empty string and passes this check.
                if (oDsExisting.Tables[0].Rows[0]["LOGIN_COUNT"].ToString().Equals("0"))
                {
                    rsLoginID = string.Empty;
                    return RetVal;
                }

                // The third argument is passed as true, and only an APP_FAILURE result rejects the
                // token, so any other return code from ManageLogin lets the method succeed.
                if (ManageLogin(sToken, ref LoginAlreadyUsed,
                    true) == CEnumerator.ReturnCode.APP_FAILURE)
                {
                    rsLoginID = string.Empty;
                    return RetVal;
                }
                RetVal = CEnumerator.ReturnCode.APP_SUCCESS;
            }
            ///<summary>
            /// Catch the Exception block while we face any
            /// error in try block
            ///</summary>
            catch (Exception RetEx)
            {
                loParam = new List<string>();
                loParam.Add(RetEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BACK_END,
                    CMessage.FAILURE, loParam), "", -1, -1, "");
            }
            finally
            {
                // Each pass removes at the same index because the list shifts down after each
                // removal. Example: with 3 messages at the start and 5 at the end, the loop runs
                // twice and removes index 3 both times, which drops the fourth and fifth messages
                // and leaves the first three.
                iFinalMessageCount = moBaton.Messages.Count;

                if (iFinalMessageCount > iInitialMessageCount)
                {
                    for (int iStep = 0; iStep < iFinalMessageCount - iInitialMessageCount; iStep++)
                    {
                        moBaton.Messages.RemoveAt(iInitialMessageCount);
                    }
                }
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.enTraceOut);
                oDiagnostics = null;
                loParam = null;
            }

            return RetVal;
        }
        /// <summary>
        /// Returns true when query 5 of the BACK_END module returns at least one row for this login
        /// id and the timeout read from query 6. It returns false when no row comes back or when an
        /// exception occurs; in the second case it also adds a FAILURE message.
        /// </summary>
        public Boolean CheckIdleTimeExceeds(int iLoginID)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDsTimeOut = null;
            DataSet oDsIdleTimeExpire = null;
            List<string> loParam = null;
            int iTimeOut = -1;
            Boolean LoginAlreadyUsed = false;
            List<SQL> loSQLLst = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.enTraceIn);
                loParam = new List<string>();
                loParam.Add(iLoginID.ToString());
                //Get Time out Minutes
                loSQLLst = new List<SQL>();
                loSQLLst.Add(new SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.BACK_END, 6), Parameter = loParam });
                oDsTimeOut = new DataSet();
                // Query 6 is run with the login id as its only parameter to read the TIME_OUT
                // value for that login.
                oDsTimeOut = new CDBManager(ref moBaton).GetData(loSQLLst, false);

                if (oDsTimeOut != null && oDsTimeOut.Tables.Count > 0 && oDsTimeOut.Tables[0].Rows.Count > 0)
                {
                    // If no row comes back, iTimeOut stays -1. If a row comes back but TIME_OUT is
                    // not an integer, TryParse sets iTimeOut to 0, so the two cases pass different
                    // values to the next query.
                    int.TryParse(oDsTimeOut.Tables[0].Rows[0]["TIME_OUT"].ToString(), out iTimeOut);

                }
                //Check the idle time expire
                loParam = new List<string>();
                loParam.Add(iLoginID.ToString());
                // The timeout is passed as text after the login id, so query 5 receives "-1" or
                // "0" when the lookup above found nothing usable.
                loParam.Add(iTimeOut.ToString());

                loSQLLst = new List<SQL>();
                loSQLLst.Add(new SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.BACK_END, 5), Parameter = loParam });

                CDBManager oDBManager = new CDBManager(ref moBaton);
                oDsIdleTimeExpire = new DataSet();
                oDsIdleTimeExpire = oDBManager.GetData(loSQLLst, false);
                // Only whether any row exists matters here; the contents of the returned row are
                // not read.
                if (oDsIdleTimeExpire != null && oDsIdleTimeExpire.Tables.Count > 0 && oDsIdleTimeExpire.Tables[0].Rows.Count > 0)
                {
                    LoginAlreadyUsed = true;

                }

            }
            ///<summary>
            /// Catch the Exception block while we face any
            /// error in try block
            ///</summary>
            catch (Exception ex)
            {
                loParam = new List<string>();
                loParam.Add(ex.Message);
                // The result stays false on this path, so a caller cannot tell a failed query from
                // a login that did not exceed its limit except through the message added here.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BACK_END,
                    CMessage.FAILURE, loParam), "", -1, -1, "");
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.enTraceOut);
                oDiagnostics = null;
                oDsTimeOut = null;
                oDsIdleTimeExpire = null;
                loParam = null;
                loSQLLst = null;
            }

            return LoginAlreadyUsed;
        }

        /// <summary>
        /// Checks the first table of the license DataSet in a fixed order: the server type in row
        /// 9, the expiry date in row 8, and then the MAC address in row 2, each read from the
        /// Value_Field column. The first failing check adds a message and returns APP_FAILURE.
        /// </summary>
        public CEnumerator.ReturnCode ValidateLicenseFile(DataSet oDsLicenceDet)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode RetVal = CEnumerator.ReturnCode.APP_FAILURE;
            CTools oTools = new CTools(ref moBaton);
            CUtility oCommonManager = new CUtility(ref moBaton);
            List<string> loParam = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.enTraceIn);

                // A null set, a set with no tables or an empty first table is reported as
                // INVALID_LICENSE. A table with at least one row but fewer than ten makes the row
                // index below throw, and the catch reports that as FAILURE.
                if (oDsLicenceDet == null || oDsLicenceDet.Tables.Count < 1 || oDsLicenceDet.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BACK_END, CMessage.INVALID_LICENSE), "", -1, -1, "");
                    return RetVal;
                }

                List<string> loMacIds = new List<string>();
                // The MAC list is fetched before any check, and it is compared only at the last
                // step against row 2.
                loMacIds = (List<string>)oTools.GetMacIds();

                // An empty server type skips this check. A non-empty one must equal the integer
                // value of ServerType.EXPRESS written as text, so a value with extra spaces or
                // leading zeros is rejected.
                if (oDsLicenceDet.Tables[0].Rows[9]["Value_Field"].ToString().Length > 0)
                {
                    //Server Type is Express
                    if (!oDsLicenceDet.Tables[0].Rows[9]["Value_Field"].ToString().Equals(((int)CEnumerator.AccessControl.ServerType.EXPRESS).ToString()))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BACK_END, CMessage.INVALID_LICENSE), "", -1, -1, "");
                        return RetVal;
                    }
                }

                // Dates are checked only when both row 6 and row 8 hold text. If either row is
                // empty, the expiry test is skipped entirely.
                if (oDsLicenceDet.Tables[0].Rows[6]["Value_Field"].ToString().Length > 0 && oDsLicenceDet.Tables[0].Rows[8]["Value_Field"].ToString().Length > 0)
                {
                    DateTime ldtStart = DateTime.MinValue;
                    DateTime.TryParse(oDsLicenceDet.Tables[0].Rows[6]["Value_Field"].ToString(), out ldtStart);
                    DateTime ldtExpiry = DateTime.MinValue;
                    DateTime.TryParse(oDsLicenceDet.Tables[0].Rows[8]["Value_Field"].ToString(), out ldtExpiry);
                    // The license passes when the expiry is on or after the current date from
                    // GetDate. An expiry that does not parse stays DateTime.MinValue and is
                    // therefore always reported as LICENCE_EXPIRED.
                    if (!(ldtExpiry >= Convert.ToDateTime(oTools.GetDate(CEnumerator.TimeAccuracy.enMilliseconds, false))))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BACK_END,
                                CMessage.LICENCE_EXPIRED), "", -1, -1, "");
                        return RetVal;
                    }
                }

                // This is the only place RetVal becomes APP_SUCCESS. If row 2 is empty, the method
                // returns APP_FAILURE without adding any message.
                if (oDsLicenceDet.Tables[0].Rows[2]["Value_Field"].ToString().Length > 0)
                {
                    if (loMacIds.Contains(oDsLicenceDet.Tables[0].Rows[2]["Value_Field"].ToString()))
                    {
                        RetVal = CEnumerator.ReturnCode.APP_SUCCESS;
                    }
                    else
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BACK_END,
                            CMessage.INVALID_LICENSE), "", -1, -1, "");
                        return RetVal;
                    }
                }

            }
            ///<summary>
            /// Catch the Exception block while we face any
            /// error in try block
            ///</summary>
            catch (Exception RetEx)
            {
                loParam = new List<string>();
                loParam.Add(RetEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BACK_END, CMessage.FAILURE, loParam), "", -1, -1, "");
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.enTraceOut);
                oDiagnostics = null;
                loParam = null;
                oTools = null;
            }

            return RetVal;
        }

        /// <summary>
        /// Succeeds whenever the DataSet has a first table with at least one row, and reports
        /// INVALID_LICENSE_MODULE otherwise.
        /// </summary>
        public CEnumerator.ReturnCode ValidateModuleLicenseFile(DataSet oDsLicenceDet, ref int iTableIDForServerMac)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode RetVal = CEnumerator.ReturnCode.APP_FAILURE;
            CTools oTools = new CTools(ref moBaton);
            CUtility oCommonManager = new CUtility(ref moBaton);
            List<string> loParam = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.enTraceIn);

                if (oDsLicenceDet == null || oDsLicenceDet.Tables.Count < 1 || oDsLicenceDet.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BACK_END, CMessage.INVALID_LICENSE_MODULE), "", -1, -1, "");
                    return RetVal;
                }

                oTools.GetMacIds();

                // iTableIDForServerMac is set to 0 only on the success path. On the empty-input
                // and exception paths it keeps the value the caller passed in.
                iTableIDForServerMac = 0;
                RetVal = CEnumerator.ReturnCode.APP_SUCCESS;
            }
            ///<summary>
            /// Catch the Exception block while we face any
            /// error in try block
            ///</summary>
            catch (Exception RetEx)
            {
                loParam = new List<string>();
                loParam.Add(RetEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BACK_END, CMessage.FAILURE, loParam), "", -1, -1, "");
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.enTraceOut);
                oDiagnostics = null;
                loParam = null;
                oTools = null;
            }

            return RetVal;
        }
        /// <summary>
        /// SubFunction Name	: ManageUserLogDetails
        /// Comments			: Manage User Logging
        /// </summary>
        private CEnumerator.ReturnCode ManageUserLogDetails(int iLoginID, CEnumerator.AccessControl.Operations eOperations, string sLoginName = "",
           string sMachineName = "", string sIPAddress = "", int iServerID = 0,
            CEnumerator.AccessControl.LoginStatus eLoginStatus = CEnumerator.AccessControl.LoginStatus.NONE,
            CEnumerator.AccessControl.LogOutType eLogOutType = CEnumerator.AccessControl.LogOutType.NONE,
            DataSet oDsAdditionalParameters = null)
        {
            // Builds the SQL statements for one log operation and runs them together in a single
            // ExecuteSQL call. LOG_IN produces a USER_LOG statement plus query 1004, and LOG_OUT
            // produces query 1003 with a SET clause. RetVal becomes APP_SUCCESS only after
            // ExecuteSQL succeeds.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode RetVal = CEnumerator.ReturnCode.APP_FAILURE;
            CTools oTools = new CTools(ref moBaton);
            List<string> loParam = null;
            DataSet oDsLog = null;
            List<string> loSQLLst = null;
            CDBManager oDBManager = null;
            string sSetClause = string.Empty;
            List<string> loParams = null;
            int iMaximumLogID = -1;
            int iCurrentLoginCount = -1;
            DataSet oDsMaxAccessTime = null;
            DateTime dMaxAccessTime = DateTime.MinValue;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.enTraceIn);
                oDBManager = new CDBManager(ref moBaton);
                if (eOperations == CEnumerator.AccessControl.Operations.LOG_IN)
                {
                    oDsLog = new DataSet();
                    loSQLLst = new List<string>();

                    // The new log id comes from GetNextId, and PEAK_USAGE is the row count of
                    // LOGIN_DETAILS at the moment of this login.
                    iMaximumLogID = GetNextId(CEnumerator.AccessControl.Identifiers.USER_LOG_ID, 1);
                    iCurrentLoginCount = oDBManager.GetRowCount("LOGIN_DETAILS", "LOGIN_ID");

                    CSQLManager.MakeParm(ref oDsLog, "LOG_ID", CEnumerator.DBManager.DataTypes.INTEGER, iMaximumLogID.ToString(),
                        CEnumerator.DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref oDsLog, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.NVARCHAR,
                        sLoginName, CEnumerator.DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref oDsLog, "LOGIN_ON", CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(
                        CEnumerator.TimeAccuracy.enMilliseconds, false), CEnumerator.DBManager.DBOperators.EQUAL);
                    // A failed login with login id -1 gets its LOGOUT_ON set to the same current
                    // time as LOGIN_ON. Any other login is stored with a null LOGOUT_ON, which the
                    // LOG_OUT branch later fills in.
                    if (eLoginStatus == CEnumerator.AccessControl.LoginStatus.FAILURE && iLoginID == -1)
                    {
                        CSQLManager.MakeParm(ref oDsLog, "LOGOUT_ON", CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(
                            CEnumerator.TimeAccuracy.enMilliseconds, false), CEnumerator.DBManager.DBOperators.EQUAL);
                    }
                    else
                    {
                        CSQLManager.MakeParm(ref oDsLog, "LOGOUT_ON", CEnumerator.DBManager.DataTypes.DATETIME,
                            null, CEnumerator.DBManager.DBOperators.EQUAL);
                    }
                    CSQLManager.MakeParm(ref oDsLog, "MACHINE_NAME", CEnumerator.DBManager.DataTypes.NVARCHAR,
                        sMachineName, CEnumerator.DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref oDsLog, "IP_ADDRESS", CEnumerator.DBManager.DataTypes.NVARCHAR,
                        sIPAddress, CEnumerator.DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref oDsLog, "SERVER_ID", CEnumerator.DBManager.DataTypes.INTEGER,
                        iServerID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref oDsLog, "LOG_TYPE", CEnumerator.DBManager.DataTypes.INTEGER,
                        ((int)eLoginStatus).ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref oDsLog, "SRV_LOGIN_ID", CEnumerator.DBManager.DataTypes.INTEGER,
                        iLoginID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref oDsLog, "PEAK_USAGE", CEnumerator.DBManager.DataTypes.INTEGER,
                        iCurrentLoginCount.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref oDsLog, "LAST_ACCESS_TIME", CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(
                        CEnumerator.TimeAccuracy.enMilliseconds, false), CEnumerator.DBManager.DBOperators.EQUAL);

                    // When the additional set has any table at all, it must contain one named
                    // INPUT_MAIN; otherwise the lookup returns null and the resulting exception
                    // ends up in the catch.
                    if (oDsAdditionalParameters != null &&
                        oDsAdditionalParameters.Tables.Count > 0 && oDsAdditionalParameters.Tables["INPUT_MAIN"].Rows.Count > 0)
                    {
                        // Each of the three coordinates is added only when it is not DBNull, so a
                        // missing value leaves that column out of the statement.
                        if (oDsAdditionalParameters.Tables["INPUT_MAIN"].Rows[0]["GPS_LATITUDE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsLog, "GPS_LATITUDE", CEnumerator.DBManager.DataTypes.DECIMAL,
                                 oDsAdditionalParameters.Tables["INPUT_MAIN"].Rows[0]["GPS_LATITUDE"].ToString(),
                                 CEnumerator.DBManager.DBOperators.EQUAL);
                        }
                        if (oDsAdditionalParameters.Tables["INPUT_MAIN"].Rows[0]["GPS_LONGITUDE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsLog, "GPS_LONGITUDE", CEnumerator.DBManager.DataTypes.DECIMAL,
                                 oDsAdditionalParameters.Tables["INPUT_MAIN"].Rows[0]["GPS_LONGITUDE"].ToString(),
                                 CEnumerator.DBManager.DBOperators.EQUAL);
                        }
                        if (oDsAdditionalParameters.Tables["INPUT_MAIN"].Rows[0]["GPS_ALTITUDE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsLog, "GPS_ALTITUDE", CEnumerator.DBManager.DataTypes.DOUBLE,
                                 oDsAdditionalParameters.Tables["INPUT_MAIN"].Rows[0]["GPS_ALTITUDE"].ToString(),
                                 CEnumerator.DBManager.DBOperators.EQUAL);
                        }
                        // GPS_LOCATION is added even when it is DBNull, which ToString turns into
                        // an empty string.
                        CSQLManager.MakeParm(ref oDsLog, "GPS_LOCATION", CEnumerator.DBManager.DataTypes.NVARCHAR,
                            oDsAdditionalParameters.Tables["INPUT_MAIN"].Rows[0]["GPS_LOCATION"].ToString(),
                            CEnumerator.DBManager.DBOperators.EQUAL);
                    }

                    // The USER_LOG statement is added first and query 1004 with the login name
                    // second, and ExecuteSQL receives both in that order.
                    loSQLLst.Add(CSQLManager.GetSQL("USER_LOG", oDsLog));
                    oDsLog = null;
                    oDsLog = new DataSet();
                    loParam = new List<string>();
                    loParam.Add(sLoginName);
                    loSQLLst.Add(CSQLManager.GetSQL(CEnumerator.Modules.BACK_END, 1004, loParam));
                }
                else if (eOperations == CEnumerator.AccessControl.Operations.LOG_OUT)
                {
                    oDsLog = null;
                    oDsLog = new DataSet();
                    loSQLLst = new List<string>();
                    // A forced logout is recorded at the login's last access time from query 27
                    // instead of the current time.
                    if (eLogOutType == CEnumerator.AccessControl.LogOutType.FORCED_LOG_OUT)
                    {
                        loParams = new List<string>();
                        loParams.Add(iLoginID.ToString());
                        oDsMaxAccessTime = new DataSet();
                        oDsMaxAccessTime = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BACK_END, 27, loParams), false);
                        if (oDsMaxAccessTime != null && oDsMaxAccessTime.Tables.Count > 0 && oDsMaxAccessTime.Tables[0].Rows.Count > 0)
                        {
                            dMaxAccessTime = Convert.ToDateTime(oDsMaxAccessTime.Tables[0].Rows[0]["LAST_ACCESS_TIME"]);
                        }
                        // If query 27 returns no row, dMaxAccessTime stays MinValue and LOGOUT_ON
                        // is left out, so the update sets only LOGOUT_TYPE.
                        if (dMaxAccessTime != DateTime.MinValue)
                        {
                            CSQLManager.MakeParm(ref oDsLog, "LOGOUT_ON", CEnumerator.DBManager.DataTypes.DATETIME,
                                dMaxAccessTime.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);//log out at the last access time
                        }
                    }
                    else
                    {
                        // Unlike the other GetDate calls in this method, this one passes true as
                        // the second argument.
                        CSQLManager.MakeParm(ref oDsLog, "LOGOUT_ON", CEnumerator.DBManager.DataTypes.DATETIME,
                            oTools.GetDate(CEnumerator.TimeAccuracy.enMilliseconds, true), CEnumerator.DBManager.DBOperators.EQUAL);
                    }
                    CSQLManager.MakeParm(ref oDsLog, "LOGOUT_TYPE", CEnumerator.DBManager.DataTypes.INTEGER,
                        ((int)eLogOutType).ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    // The SET clause is built using the client time zone stored on moBaton and is
                    // then inserted into query 1003, with the login id as the second parameter.
                    sSetClause = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsLog);
                    loParam = new List<string>();
                    loParam.Add(sSetClause);
                    loParam.Add(iLoginID.ToString());
                    loSQLLst.Add(CSQLManager.GetSQL(CEnumerator.Modules.BACK_END, 1003, loParam));
                }
                if (loSQLLst.Count > 0)
                {
                    // A failed batch adds LOG_NOT_UPDATED under the RWRL module and returns
                    // APP_FAILURE.
                    if (oDBManager.ExecuteSQL(loSQLLst) != CEnumerator.ReturnCode.APP_SUCCESS)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RWRL,
                            CMessage.LOG_NOT_UPDATED), "", -1, -1, "");
                        return RetVal;
                    }
                    RetVal = CEnumerator.ReturnCode.APP_SUCCESS;
                }
            }
            catch (Exception RetEx)
            {
                loParam = new List<string>();
                loParam.Add(RetEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BACK_END, CMessage.FAILURE, loParam), "", -1, -1, "");
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.enTraceOut);
                oDiagnostics = null;
                oDsLog = null;
                loSQLLst = null;
                oDBManager = null;
                loParam = null;
                oTools = null;
                loParams = null;
            }
            return RetVal;
        }

        /// <summary>
        /// Function Name   : Login 
        /// Comments        : Authenticates the user name and password
        ///                   and fetches the user id of the logged in user.
        /// </summary>        
        public CEnumerator.ReturnCode Login(int iServerID, string sLoginName,
            string sPassword, string sWorkStationId, string sWorkStationName,
            ref string rsToken, ref string rsLoginId, ref int iUserID, ref int iActionFlag, string sTimeZoneId = "", string sLanguage = "")
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode RetVal = CEnumerator.ReturnCode.APP_FAILURE;
            DataSet oDsLoginUser = null;

            List<string> loParam = null;
            List<SQL> loSQLLst = null;


            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.enTraceIn);

                // Runs the Login overload that has no iUserID parameter and keeps its return code.
                // Only a successful result with a non-blank login id leads to the user id lookup
                // below; any other result is returned unchanged, and iUserID is left as the caller
                // passed it.
                RetVal = Login( iServerID,  sLoginName,
             sPassword,  sWorkStationId,  sWorkStationName,
             ref  rsToken, ref  rsLoginId, ref  iActionFlag, sTimeZoneId,  sLanguage);
                if (RetVal == CEnumerator.ReturnCode.APP_SUCCESS && rsLoginId.Trim().Length > 0)
                {

                    CDBManager oDBManager = new CDBManager(ref moBaton);
                    loSQLLst = new List<SQL>();
                    loParam = new List<string>();
                    loParam.Add(rsLoginId.ToString());

                    // Query 23 of the BACK_END module takes the login id returned by the inner
                    // Login as its only parameter.
                    loSQLLst.Add(new SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.BACK_END, 23), Parameter = loParam });
                    oDsLoginUser = oDBManager.GetData(loSQLLst, false);
                    if (oDsLoginUser != null && oDsLoginUser.Tables.Count > 0 && oDsLoginUser.Tables[0].Rows.Count > 0)
                    {
                        // A USER_ID that is not an integer makes TryParse set iUserID to 0 while
                        // RetVal stays APP_SUCCESS.
                        int.TryParse(oDsLoginUser.Tables[0].Rows[0]["USER_ID"].ToString(), out iUserID);
                    }
                    else
                    {
                        // A missing user row turns the inner success into APP_FAILURE, although
                        // rsToken and rsLoginId keep the values the inner Login already wrote.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ADMIN,
                            CMessage.CONTROLS_FAILURE), "", -1, -1, "");
                        return CEnumerator.ReturnCode.APP_FAILURE;
                    }
                }
              
            }
            ///<summary>
            /// Catch the Exception block while we face any
            /// error in try block
            ///</summary>
            catch (Exception RetEx)
            {
                loParam = new List<string>();
                loParam.Add(RetEx.Message);
                // The exception is reported here, but RetVal keeps the inner Login result, so an
                // exception thrown during the lookup can still return APP_SUCCESS.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BACK_END, CMessage.FAILURE, loParam), "", -1, -1, "");
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.enTraceOut);
                oDiagnostics = null;
                oDsLoginUser = null;
                loParam = null;
            }
            return RetVal;
        }
    }
}
