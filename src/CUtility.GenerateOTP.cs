/*
 * Generates numeric one-time passwords, stores them against an object and authentication pair, and
 * later checks a submitted code against the stored record. GenerateOTP draws a random code of the
 * requested length, then either updates the existing WRENCH_OTP header row or inserts a new one,
 * and adds a WRENCH_OTP_DTL row for each code issued. ValidateOTP looks the code up, rejects it
 * once four hours have passed since CREATED_ON, and can reset the counter and write follow-up
 * rows. ValidateCreateGuestPassword checks a password is present and then runs ValidateOTP in that
 * status-updating mode. All three report problems as messages on the shared moBaton and return
 * Passed or Failed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Security.Cryptography;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CUtility
    {
        /// <summary>
        /// Returns Passed and sets rsOTP only after every SQL statement has run; on any failure
        /// rsOTP keeps whatever the caller passed in, and the reason is left in moBaton.Messages.
        /// </summary>
        public CEnumerator.ReturnCode GenerateOTP(WrenchOTP oGenerateOTP, ref string rsOTP)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<string> oParamList = null;
            List<string> oSQLList = null;
            List<string> oParameterList = null;
            CDBManager oDBManager = null;
            DataSet oDS = null;

            // Starts as Failed so that only the last step of the try block can turn the result
            // into Passed.
            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.Failed;
            string sOTP = string.Empty;
            string sSetStatement = string.Empty;
            int iOTPID = -1;
            int iOTPDtlID = -1;
            string sMin = string.Empty;
            string sMax = string.Empty;
            DateTime dtCreatedOn = new DateTime();

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // Because the return sits inside try, the finally block still logs the Finish
                // diagnosis for this early exit and for every later one.
                if (oGenerateOTP == null)
                {
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.COREAPI, (int)CEnumerator.Messages.Cannot_complete_request, null),
                        "", -1, -1, "", 1, null, CEnumerator.MessageType.Exclamation, null
                        );

                    return CEnumerator.ReturnCode.Failed;
                }

                // ValidateGenerateOTP is expected to add its own message, so none is added here.
                if (ValidateGenerateOTP(oGenerateOTP) == CEnumerator.ReturnCode.Failed)
                {
                    return CEnumerator.ReturnCode.Failed;
                }

                //Generate OTP
                if (oGenerateOTP.OTP_LENGTH != null && oGenerateOTP.OTP_LENGTH > 0)
                {
                    // Builds the smallest and largest numbers with OTP_LENGTH digits. For a length
                    // of 4 the loop gives sMin "1000" and sMax "9999". A length of 10 or more
                    // makes sMax larger than int.MaxValue, so int.Parse throws and the catch block
                    // reports Unexpected_error.
                    for (int i = 0; i < oGenerateOTP.OTP_LENGTH; i++)
                    {
                        if (i == 0)
                        {
                            sMin = "1";
                        }
                        else
                        {
                            sMin = sMin + "0";
                        }

                        sMax = sMax + "9";
                    }

                    // GetSecureRandomNumber never returns its upper bound. For a length of 4 the
                    // code is between 1000 and 9998, and for a length of 1 it is between 1 and 8.
                    sOTP = GetSecureRandomNumber(int.Parse(sMin), int.Parse(sMax)).ToString();
                }
                else
                {
                    // With no length, or a length of zero or less, an eight-digit code from
                    // 10000000 to 99999998 is used.
                    sOTP = GetSecureRandomNumber(10000000, 99999999).ToString();
                }

                oDBManager = new CDBManager(ref moBaton);
                oDS = new DataSet();
                // These four values are the lookup key for an existing OTP row. The same key
                // values are written into a new row in the insert branch, which keeps later
                // lookups matching it.
                CSQLManager.MakeParm(ref oDS, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Integer, oGenerateOTP.OBJECT_TYPE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDS, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Integer, oGenerateOTP.OBJECT_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDS, "AUTHENTICATION_TYPE", CEnumerator.DBManager.DataTypes.Integer, oGenerateOTP.AUTHENTICATION_TYPE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDS, "AUTHENTICATION_ID", CEnumerator.DBManager.DataTypes.String, oGenerateOTP.AUTHENTICATION_ID, CEnumerator.DBManager.DBOperators.Equal);

                // Looks up any existing OTP row for the same object and authentication pair (none is
                // no fault). Its presence decides whether the row is updated or newly inserted.
                if (oDBManager.GetRowCount("WRENCH_OTP", "OTP_ID", oDS) > 0 && oDBManager.GetFieldValue("WRENCH_OTP", "OTP_ID", ref iOTPID, oDS) == CEnumerator.ReturnCode.Failed)
                {
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.COREAPI, (int)CEnumerator.Messages.Unable_to_get_OTP_ID, null),
                        "", -1, -1, "", 1, null, CEnumerator.MessageType.Exclamation, null
                        );

                    return CEnumerator.ReturnCode.Failed;
                }

                CTools oTool = new CTools(ref moBaton);
                DateTime.TryParseExact(oTool.GetDate(CEnumerator.TimeAccuracy.Minute, false, CEnumerator.Utilities.CustomDateFormat.yyyyMMddHHmmss), "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dtCreatedOn);

                // iOTPID is above zero only when the lookup found a row. If the count was zero it
                // stays at -1 and the insert branch runs.
                if (iOTPID > 0)
                {
                    oDS = new DataSet();
                    CSQLManager.MakeParm(ref oDS, "OTP", CEnumerator.DBManager.DataTypes.String, sOTP, CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDS, "OTP_COUNTER", CEnumerator.DBManager.DataTypes.Integer, "OTP_COUNTER+1", CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDS, "SOURCE_ID", CEnumerator.DBManager.DataTypes.Integer, oGenerateOTP.SOURCE_ID, CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDS, "REMARKS", CEnumerator.DBManager.DataTypes.String, oGenerateOTP.REMARKS, CEnumerator.DBManager.DBOperators.Equal);
                    // One timestamp, read at minute accuracy, is used for every date column this
                    // call writes. If the parse fails, dtCreatedOn stays at DateTime's default
                    // value.
                    CSQLManager.MakeParm(ref oDS, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DateTime, dtCreatedOn.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDS);

                    oParameterList = new List<string>();
                    oParameterList.Add(sSetStatement);
                    oParameterList.Add(iOTPID.ToString());

                    oSQLList = new List<string>();
                    // The update statement receives its SET clause and the row id as list
                    // parameters, in that order.
                    oSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.COREAPI, (int)CEnumerator.Queries.Update_OTP_Counter, oParameterList));

                    // Each generated code gets a fresh detail id, so the detail table keeps one
                    // row per code issued while the header row is reused.
                    iOTPDtlID = GetNextId(CEnumerator.Utilities.Identifiers.WRENCH_OTP_DTL, 1);
                    oDS = new DataSet();
                    CSQLManager.MakeParm(ref oDS, "OTP_DTL_ID", CEnumerator.DBManager.DataTypes.Integer, iOTPDtlID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDS, "OTP_ID", CEnumerator.DBManager.DataTypes.Integer, iOTPID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDS, "OTP", CEnumerator.DBManager.DataTypes.String, sOTP, CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDS, "CREATED_ON", CEnumerator.DBManager.DataTypes.DateTime, dtCreatedOn.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    oSQLList.Add(CSQLManager.GetSQL("WRENCH_OTP_DTL", oDS));
                }
                else
                {
                    // A new header id is taken from the WRENCH_OTP sequence only when no row
                    // exists for this key.
                    iOTPID = GetNextId(CEnumerator.Utilities.Identifiers.WRENCH_OTP, 1);
                    oDS = new DataSet();
                    CSQLManager.MakeParm(ref oDS, "OTP_ID", CEnumerator.DBManager.DataTypes.Integer, iOTPID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDS, "AUTHENTICATION_TYPE", CEnumerator.DBManager.DataTypes.Integer, oGenerateOTP.AUTHENTICATION_TYPE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDS, "AUTHENTICATION_ID", CEnumerator.DBManager.DataTypes.String, oGenerateOTP.AUTHENTICATION_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDS, "OTP", CEnumerator.DBManager.DataTypes.String, sOTP, CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDS, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Integer, oGenerateOTP.OBJECT_TYPE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDS, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Integer, oGenerateOTP.OBJECT_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDS, "OTP_TYPE", CEnumerator.DBManager.DataTypes.Integer, oGenerateOTP.OTP_TYPE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDS, "CREATED_BY", CEnumerator.DBManager.DataTypes.Integer, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDS, "CREATED_ON", CEnumerator.DBManager.DataTypes.DateTime, dtCreatedOn.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDS, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DateTime, dtCreatedOn.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    // A new header row starts its counter at 1 for the first code issued.
                    CSQLManager.MakeParm(ref oDS, "OTP_COUNTER", CEnumerator.DBManager.DataTypes.Integer, "1", CEnumerator.DBManager.DBOperators.Equal);

                    // SOURCE_ID and REMARKS are added only when non-empty, so empty values leave
                    // those columns out of the insert.
                    if (!string.IsNullOrEmpty(oGenerateOTP.SOURCE_ID))
                    {
                        CSQLManager.MakeParm(ref oDS, "SOURCE_ID", CEnumerator.DBManager.DataTypes.Integer, oGenerateOTP.SOURCE_ID, CEnumerator.DBManager.DBOperators.Equal);
                    }

                    if (!string.IsNullOrEmpty(oGenerateOTP.REMARKS))
                    {
                        CSQLManager.MakeParm(ref oDS, "REMARKS", CEnumerator.DBManager.DataTypes.String, oGenerateOTP.REMARKS.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    }

                    oSQLList = new List<string>();
                    oSQLList.Add(CSQLManager.GetSQL("WRENCH_OTP", oDS));

                    // The detail row refers to the header id created just above, so the header
                    // insert is put first in oSQLList.
                    iOTPDtlID = GetNextId(CEnumerator.Utilities.Identifiers.WRENCH_OTP_DTL, 1);
                    oDS = new DataSet();
                    CSQLManager.MakeParm(ref oDS, "OTP_DTL_ID", CEnumerator.DBManager.DataTypes.Integer, iOTPDtlID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDS, "OTP_ID", CEnumerator.DBManager.DataTypes.Integer, iOTPID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDS, "OTP", CEnumerator.DBManager.DataTypes.String, sOTP, CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDS, "CREATED_ON", CEnumerator.DBManager.DataTypes.DateTime, dtCreatedOn.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    oSQLList.Add(CSQLManager.GetSQL("WRENCH_OTP_DTL", oDS));
                }

                // The header and detail statements are passed in one list to a single ExecuteSQL
                // call.
                if (oDBManager.ExecuteSQL(oSQLList) == CEnumerator.ReturnCode.Failed)
                {
                    return CEnumerator.ReturnCode.Failed;
                }

                // The code is handed back only after the database write has succeeded.
                rsOTP = sOTP;

                iReturn = CEnumerator.ReturnCode.Passed;
            }
            catch (Exception e)
            {
                // The exception text becomes the message parameter, so the caller sees why the
                // step failed.
                oParamList = new List<string>();
                oParamList.Add(e.Message);
                moBaton.Messages.Add(
                    CMsgManager.GetMessage(CEnumerator.Modules.COREAPI, (int)CEnumerator.Messages.Unexpected_error, oParamList),
                    "", -1, -1, "", 1, null, CEnumerator.MessageType.Exclamation, null
                    );

                iReturn = CEnumerator.ReturnCode.Failed;
            }
            finally
            {
                // Runs on every path, including the early returns inside try, so each Start
                // diagnosis has a matching Finish.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
                oParamList = null;
                oDBManager = null;
                oParameterList = null;
                oSQLList = null;
            }

            return iReturn;
        }

        /// <summary>
        /// Returns a uniformly distributed value from iMin up to iMax - 1. If iMax is not greater
        /// than iMin, it returns iMin.
        /// </summary>
        private static int GetSecureRandomNumber(int iMin, int iMax)
        {
            // The subtraction is done in long, so extreme int bounds cannot overflow. Only lRange
            // is used as the modulus below.
            long lRange = (long)iMax - iMin;

            if (lRange <= 0)
            {
                return iMin;
            }

            using (RNGCryptoServiceProvider oRng = new RNGCryptoServiceProvider())
            {
                byte[] oBytes = new byte[4];
                // Rejection sampling removes modulo bias. uLimit is the highest 32-bit value below
                // the last incomplete block of lRange values. For lRange 899999 (length 6), 2^32
                // mod 899999 is 172068, so uLimit is 4294795227. The accepted values 0 to
                // 4294795227 then make exactly 4772 full blocks.
                uint uLimit = uint.MaxValue - (uint)(((ulong)uint.MaxValue + 1) % (ulong)lRange);
                uint uValue;

                // Draws four random bytes again whenever the value lands above uLimit. On average
                // this happens fewer than two times per call.
                do
                {
                    oRng.GetBytes(oBytes);
                    uValue = BitConverter.ToUInt32(oBytes, 0);
                }
                while (uValue > uLimit);

                // The remainder lies between 0 and lRange - 1, so adding iMin keeps the result
                // inside the int range.
                return (int)(iMin + (long)(uValue % (ulong)lRange));
            }
        }

        /// <summary>
        /// With UPDATE_STATUS other than 1, the method only reads data and reports whether the code
        /// is valid. With 1, it also writes to the database.
        /// </summary>
        public CEnumerator.ReturnCode ValidateOTP(OTPAuthentication oValidateOTP)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<string> oParamList = null;
            List<string> oSQLList = null;
            List<string> oParameterList = null;
            CDBManager oDBManager = null;
            DataSet oDS = null;
            DataSet oDSOTP = null;

            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.Failed;
            List<SQL> roSQLList = null;
            string sSetStatement = string.Empty;
            DateTime dtCreatedOn = new DateTime();
            DateTime dtUnholdOn = new DateTime();
            // Number of hours a stored code remains valid after its CREATED_ON time.
            int iUnholdHours = 4;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                if (oValidateOTP == null)
                {
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.COREAPI, (int)CEnumerator.Messages.Cannot_complete_request, null),
                        "", -1, -1, "", 1, null, CEnumerator.MessageType.Exclamation, null
                        );

                    return CEnumerator.ReturnCode.Failed;
                }

                // A null AUTHENTICATION_ID or OTP throws here. The catch block then reports
                // Unexpected_error instead of the specific message.
                if (oValidateOTP.AUTHENTICATION_ID.Length == 0)
                {
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.COREAPI, (int)CEnumerator.Messages.Email_Address_Required, oParamList),
                        "", -1, -1, "", 1, null, CEnumerator.MessageType.Exclamation, null
                        );

                    return CEnumerator.ReturnCode.Failed;
                }

                if (oValidateOTP.OTP.Length == 0)
                {
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.COREAPI, (int)CEnumerator.Messages.OTP_Required, oParamList),
                        "", -1, -1, "", 1, null, CEnumerator.MessageType.Exclamation, null
                        );

                    return CEnumerator.ReturnCode.Failed;
                }

                oDBManager = new CDBManager(ref moBaton);
                oParameterList = new List<string>();
                oParameterList.Add(oValidateOTP.AUTHENTICATION_ID);
                oParameterList.Add(oValidateOTP.OTP);
                // The GetOTP query receives the authentication id, the submitted code and "0", in
                // that order.
                oParameterList.Add(0.ToString());
                roSQLList = new List<SQL>();
                roSQLList.Add(new SQL
                {
                    Query = CSQLManager.GetSQL(CEnumerator.Modules.COREAPI, (int)CEnumerator.Queries.GetOTP),
                    Parameter = oParameterList
                });

                oDSOTP = new DataSet();
                oDSOTP = oDBManager.GetData(roSQLList, false);

                // No matching row is reported as a wrong code. A missing record and a mismatched
                // code therefore give the same message.
                if (oDSOTP == null || oDSOTP.Tables.Count == 0 || oDSOTP.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.COREAPI, (int)CEnumerator.Messages.Wrong_OTP, null),
                        "", -1, -1, "", 1, null, CEnumerator.MessageType.Exclamation, null
                        );

                    return CEnumerator.ReturnCode.Failed;
                }

                //Check OTP expiration date
                //OTP expiration = OTP created on + 4 hours
                CTools oTool = new CTools(ref moBaton);
                // Current time at minute accuracy, compared with the expiry deadline below.
                DateTime.TryParseExact(oTool.GetDate(CEnumerator.TimeAccuracy.Minute, false, CEnumerator.Utilities.CustomDateFormat.yyyyMMddHHmmss), "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dtCreatedOn);
                // Only the first returned row is used. If CREATED_ON cannot be parsed, dtUnholdOn
                // stays at the minimum date, so the deadline is in the past and the code counts as
                // expired.
                DateTime.TryParse(oDSOTP.Tables[0].Rows[0]["CREATED_ON"].ToString(), out dtUnholdOn);
                dtUnholdOn = dtUnholdOn.AddHours(iUnholdHours);

                // The check is strict. For a code created at 10:00 the deadline is 14:00, so it
                // passes at 14:00 and is expired at 14:01.
                if (dtUnholdOn < dtCreatedOn)
                {
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.COREAPI, (int)CEnumerator.Messages.OTP_Expired, null),
                        "", -1, -1, "", 1, null, CEnumerator.MessageType.Exclamation, null
                        );

                    return CEnumerator.ReturnCode.Failed;
                }

                // UPDATE_STATUS is nullable, and only the value 1 starts the writes.
                if (oValidateOTP.UPDATE_STATUS != null && oValidateOTP.UPDATE_STATUS == 1)
                {
                    //Update status
                    oDS = new DataSet();
                    // Sets the stored counter back to zero through the same Update_OTP_Counter
                    // query that GenerateOTP uses.
                    CSQLManager.MakeParm(ref oDS, "OTP_COUNTER", CEnumerator.DBManager.DataTypes.Integer, "0", CEnumerator.DBManager.DBOperators.Equal);
                    sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDS);

                    oParameterList = new List<string>();
                    oParameterList.Add(sSetStatement);
                    oParameterList.Add(oDSOTP.Tables[0].Rows[0]["OTP_ID"].ToString());

                    oSQLList = new List<string>();
                    oSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.COREAPI, (int)CEnumerator.Queries.Update_OTP_Counter, oParameterList));

                    // The InsertOTPDtl and InsertOTPLeg statements take the same parameter order:
                    // a leading number, the header OTP_ID, the submitted code and "0".
                    oParameterList = new List<string>();
                    oParameterList.Add(1.ToString());
                    oParameterList.Add(oDSOTP.Tables[0].Rows[0]["OTP_ID"].ToString());
                    oParameterList.Add(oValidateOTP.OTP);
                    oParameterList.Add(0.ToString());
                    oSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.COREAPI, (int)CEnumerator.Queries.InsertOTPDtl, oParameterList));

                    oParameterList = new List<string>();
                    oParameterList.Add(2.ToString());
                    oParameterList.Add(oDSOTP.Tables[0].Rows[0]["OTP_ID"].ToString());
                    oParameterList.Add(oValidateOTP.OTP);
                    oParameterList.Add(0.ToString());
                    oSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.COREAPI, (int)CEnumerator.Queries.InsertOTPLeg, oParameterList));

                    // The three statements run together in one ExecuteSQL call, after the expiry
                    // check has passed.
                    if (oDBManager.ExecuteSQL(oSQLList) == CEnumerator.ReturnCode.Failed)
                    {
                        return CEnumerator.ReturnCode.Failed;
                    }
                }

                // Reached when the code was found and not expired, and, if requested, the writes
                // succeeded.
                iReturn = CEnumerator.ReturnCode.Passed;
            }
            catch (Exception e)
            {
                oParamList = new List<string>();
                oParamList.Add(e.Message);
                moBaton.Messages.Add(
                    CMsgManager.GetMessage(CEnumerator.Modules.COREAPI, (int)CEnumerator.Messages.Unexpected_error, oParamList),
                    "", -1, -1, "", 1, null, CEnumerator.MessageType.Exclamation, null
                    );

                iReturn = CEnumerator.ReturnCode.Failed;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
                oParamList = null;
                oDBManager = null;
                oParameterList = null;
                oSQLList = null;
            }

            return iReturn;
        }

        /// <summary>
        /// Passes only when the password is non-empty and ValidateOTP, run in its status-updating
        /// mode, also passes.
        /// </summary>
        public CEnumerator.ReturnCode ValidateCreateGuestPassword(OTPAuthentication oCreateGuestPassword)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<string> oParamList = null;

            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.Failed;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                if (oCreateGuestPassword == null)
                {
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.COREAPI, (int)CEnumerator.Messages.Cannot_complete_request, null),
                        "", -1, -1, "", 1, null, CEnumerator.MessageType.Exclamation, null
                        );

                    return CEnumerator.ReturnCode.Failed;
                }

                // A null PASSWORD throws and is reported as Unexpected_error by the catch block.
                if (oCreateGuestPassword.PASSWORD.Length == 0)
                {
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.COREAPI, (int)CEnumerator.Messages.Password_Required, oParamList),
                        "", -1, -1, "", 1, null, CEnumerator.MessageType.Exclamation, null
                        );

                    return CEnumerator.ReturnCode.Failed;
                }

                // The new instance shares moBaton, so messages added by ValidateOTP reach the same
                // caller.
                CUtility oUtility = new CUtility(ref moBaton);
                // Changes the caller's object, so UPDATE_STATUS is still 1 after this call
                // returns. This makes ValidateOTP reset the counter and insert its rows.
                oCreateGuestPassword.UPDATE_STATUS = 1;
                if (oUtility.ValidateOTP(oCreateGuestPassword) == CEnumerator.ReturnCode.Failed)
                {
                    return CEnumerator.ReturnCode.Failed;
                }

                iReturn = CEnumerator.ReturnCode.Passed;
            }
            catch (Exception e)
            {
                oParamList = new List<string>();
                oParamList.Add(e.Message);
                moBaton.Messages.Add(
                    CMsgManager.GetMessage(CEnumerator.Modules.COREAPI, (int)CEnumerator.Messages.Unexpected_error, oParamList),
                    "", -1, -1, "", 1, null, CEnumerator.MessageType.Exclamation, null
                    );

                iReturn = CEnumerator.ReturnCode.Failed;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
                oParamList = null;
            }

            return iReturn;
        }
    }
}
