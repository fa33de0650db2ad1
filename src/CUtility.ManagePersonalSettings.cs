/*
 * Saves a user's personal settings from a one-row request DataSet, and builds the empty input
 * schema for address-book requests. ManagePersonalSettings first checks the input, then reads row
 * 0 of INPUT_MAIN and encrypts any passwords supplied. It gathers every filled-in setting as an
 * update parameter and adds a password-history entry and mail-tracking statements as needed. All
 * writes are queued in one list and sent to the database in a single ExecuteSQL call at the end,
 * so an exception before that point writes nothing. Both methods share moBaton with their
 * diagnostics, tools and DB helpers, and report errors through moBaton.Messages.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Collections.Generic;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_FileManager;
using System.Net.Mail;

namespace PelvaNix
{
    public partial class CUtility
    {
        /// <summary>
        /// This method is used to manage the personal settings of the user.
        /// </summary>
        /// <param name="oDsInput">The input dataset containing the data to manage the personal settings.</param>
        /// <returns>An enum of type CEnumerator.ReturnCode indicating the status of the processing.</returns>
        public CEnumerator.ReturnCode ManagePersonalSettings(DataSet oDsInput)
        {
            // The diagnostics object shares moBaton by reference. Its Begin call in the try is
            // paired with the End call in finally, which runs on every exit, including the early
            // returns.
            CDiagnostics oDiagnostics = new CDiagnostics(roBaton: ref moBaton);
            // The result starts as Successful and becomes Error in only three cases: validation
            // fails, ExecuteSQL fails, or an exception is caught.
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.Successful;
            CDBManager oDBManager = null;
            DataSet oDSTemp = null;
            DataSet oDSTempDB = null;
            List<String> olstStmts = null;
            List<String> olstParams = null;
            List<String> olstQueryStmts = null;
            List<String> olstxPPMStmts = null;
            String strTemp = String.Empty;
            String strLogin = String.Empty;
            String strPassword = String.Empty;
            String strEncPassword = String.Empty;
            String strExtMailPwd = String.Empty;
            String strEncExtMailPwd = String.Empty;
            String strStampPassword = String.Empty;
            String strEncStampPassword = String.Empty;
            String strCurrDate = String.Empty;
            String strzPPMSettings = String.Empty;
            String strTrackMail = String.Empty;
            String strPromptTrackMail = String.Empty;
            // -1 is only a starting value. It is replaced by the SL_NO read from the history
            // lookup before it is ever used.
            Int32 iSLNo = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(trigger: CEnumerator.DiagnosisTrigger.Begin);

                // Validation runs before any column of INPUT_MAIN is read. On any result other
                // than Successful the method returns Error at once, before a DB manager exists.
                // The finally block still logs the End diagnosis.
                if (this.ValidateManagePersonalSettings(oDsInput: oDsInput) != CEnumerator.ReturnCode.Successful)
                {
                    oReturnCode = CEnumerator.ReturnCode.Error;
                    return oReturnCode;
                }
                // The DB manager and CTools get the same baton by reference, so their state and
                // messages land in the same moBaton as this method's.
                oDBManager = new CDBManager(moBaton: ref moBaton);

                CTools _oTools = new CTools(roBaton: ref moBaton);

                // Only the first row of INPUT_MAIN is ever read; any other rows are ignored.
                // LOGIN_NAME is read without the null-and-length check the other columns get, and
                // it becomes the key for every statement built below.
                strLogin = oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOGIN_NAME"].ToString();
                // Every optional column follows the same rule: it counts as supplied only when it
                // is not DBNull and its text is non-empty. Otherwise its variable stays empty, and
                // that empty value later means "leave this setting alone".
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXT_MAIL_PWD"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXT_MAIL_PWD"].ToString().Length > 0)
                {
                    strExtMailPwd = oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXT_MAIL_PWD"].ToString();
                }

                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["PASSWORD"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["PASSWORD"].ToString().Length > 0)
                {
                    strPassword = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PASSWORD"].ToString();
                }

                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["STAMP_PASSWORD"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["STAMP_PASSWORD"].ToString().Length > 0)
                {
                    strStampPassword = oDsInput.Tables["INPUT_MAIN"].Rows[0]["STAMP_PASSWORD"].ToString();
                }

                //Auto Track Outgoing Mail Settings
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRACK_MAIL"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRACK_MAIL"].ToString().Length > 0)
                {
                    strTrackMail = oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRACK_MAIL"].ToString();
                }

                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROMPT_TRACK_MAIL"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROMPT_TRACK_MAIL"].ToString().Length > 0)
                {
                    strPromptTrackMail = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROMPT_TRACK_MAIL"].ToString();
                }

                // The current time is taken once, to the second, in server time (bClientTimeZone
                // false), as DD_MM_YYYY_HH_MM_SS text. It is used only as PWD_LAST_EDITED_ON, and
                // only when a new password is saved.
                strCurrDate = _oTools.GetDate(eAccuracy: CEnumerator.TimeAccuracy.Second, bClientTimeZone: false, eFormat: CEnumerator.Utilities.CustomDateFormat.DD_MM_YYYY_HH_MM_SS);

                // Each secret is encrypted only if one was supplied. The encrypted text comes back
                // through the second ref argument. strTemp receives the third argument on each of
                // the three calls, and each call overwrites the last.
                if (strExtMailPwd.Length > 0)
                {
                    // Encrypt
                    CCryptography.Encrypt_String(strExtMailPwd, ref strEncExtMailPwd, ref strTemp);
                }

                if (strPassword.Length > 0)
                {
                    // Encrypt
                    CCryptography.Encrypt_String(strPassword, ref strEncPassword, ref strTemp);
                }

                if (strStampPassword.Length > 0)
                {
                    // Encrypt
                    CCryptography.Encrypt_String(strStampPassword, ref strEncStampPassword, ref strTemp);
                }

                // A fresh DataSet collects the update parameters. Each MakeParm call below adds
                // one named parameter with OP_UPDATE. A column that is not supplied gets no
                // parameter, so it is absent from the statement built from oDSTemp.
                oDSTemp = new DataSet();
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["IMAGE_FILE_ID"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["IMAGE_FILE_ID"].ToString().Length > 0)
                {
                    // Values are passed as text with a declared type, here Short. Converting the
                    // text to that type is left to CSQLManager.
                    CSQLManager.MakeParm(oDataSet: ref oDSTemp, strParameter: "IMAGE_FILE_ID", oDataType: CEnumerator.DBManager.DataTypes.Short, strValue: oDsInput.Tables["INPUT_MAIN"].Rows[0]["IMAGE_FILE_ID"].ToString(), oDBOperator: CEnumerator.DBManager.DBOperators.OP_UPDATE);
                }

                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXT_MAIL_ID"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXT_MAIL_ID"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(oDataSet: ref oDSTemp, strParameter: "EXT_MAIL_ID", oDataType: CEnumerator.DBManager.DataTypes.String, strValue: oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXT_MAIL_ID"].ToString(), oDBOperator: CEnumerator.DBManager.DBOperators.OP_UPDATE);
                }

                // Only the encrypted external mail password becomes a parameter. The plaintext
                // held in strExtMailPwd is never queued.
                if (strEncExtMailPwd.Length > 0)
                {
                    CSQLManager.MakeParm(oDataSet: ref oDSTemp, strParameter: "EXT_MAIL_PWD", oDataType: CEnumerator.DBManager.DataTypes.String, strValue: strEncExtMailPwd, oDBOperator: CEnumerator.DBManager.DBOperators.OP_UPDATE);
                }

                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ASSIGNED_DOC_CHECK_OUT_MODE"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["ASSIGNED_DOC_CHECK_OUT_MODE"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(oDataSet: ref oDSTemp, strParameter: "ASSIGNED_DOC_CHECK_OUT_MODE", oDataType: CEnumerator.DBManager.DataTypes.Short, strValue: oDsInput.Tables["INPUT_MAIN"].Rows[0]["ASSIGNED_DOC_CHECK_OUT_MODE"].ToString(), oDBOperator: CEnumerator.DBManager.DBOperators.OP_UPDATE);
                }

                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DEFAULT_CHECK_OUT_PATH"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["DEFAULT_CHECK_OUT_PATH"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(oDataSet: ref oDSTemp, strParameter: "DEFAULT_CHECK_OUT_PATH", oDataType: CEnumerator.DBManager.DataTypes.String, strValue: oDsInput.Tables["INPUT_MAIN"].Rows[0]["DEFAULT_CHECK_OUT_PATH"].ToString(), oDBOperator: CEnumerator.DBManager.DBOperators.OP_UPDATE);
                }

                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DEFAULT_COPY_OUT_PATH"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["DEFAULT_COPY_OUT_PATH"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(oDataSet: ref oDSTemp, strParameter: "DEFAULT_COPY_OUT_PATH", oDataType: CEnumerator.DBManager.DataTypes.String, strValue: oDsInput.Tables["INPUT_MAIN"].Rows[0]["DEFAULT_COPY_OUT_PATH"].ToString(), oDBOperator: CEnumerator.DBManager.DBOperators.OP_UPDATE);
                }

                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["PERSONALFOLDER_SETTINGS"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["PERSONALFOLDER_SETTINGS"].ToString().Length > 0)
                {
                    // The numeric settings from here on repeat the same pattern: copy the cell
                    // text as a Short parameter only if it is present.
                    CSQLManager.MakeParm(oDataSet: ref oDSTemp, strParameter: "PERSONALFOLDER_SETTINGS", oDataType: CEnumerator.DBManager.DataTypes.Short, strValue: oDsInput.Tables["INPUT_MAIN"].Rows[0]["PERSONALFOLDER_SETTINGS"].ToString(), oDBOperator: CEnumerator.DBManager.DBOperators.OP_UPDATE);
                }

                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["XREF_GENO_KEY"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["XREF_GENO_KEY"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(oDataSet: ref oDSTemp, strParameter: "XREF_GENO_KEY", oDataType: CEnumerator.DBManager.DataTypes.Short, strValue: oDsInput.Tables["INPUT_MAIN"].Rows[0]["XREF_GENO_KEY"].ToString(), oDBOperator: CEnumerator.DBManager.DBOperators.OP_UPDATE);
                }

                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["XREF_SHT_SIZE"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["XREF_SHT_SIZE"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(oDataSet: ref oDSTemp, strParameter: "XREF_SHT_SIZE", oDataType: CEnumerator.DBManager.DataTypes.Short, strValue: oDsInput.Tables["INPUT_MAIN"].Rows[0]["XREF_SHT_SIZE"].ToString(), oDBOperator: CEnumerator.DBManager.DBOperators.OP_UPDATE);
                }

                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOCAL_FILE_DELETION"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOCAL_FILE_DELETION"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(oDataSet: ref oDSTemp, strParameter: "LOCAL_FILE_DELETION", oDataType: CEnumerator.DBManager.DataTypes.Short, strValue: oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOCAL_FILE_DELETION"].ToString(), oDBOperator: CEnumerator.DBManager.DBOperators.OP_UPDATE);
                }

                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ON_ADDING_DELETE_LOCAL_FILE"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["ON_ADDING_DELETE_LOCAL_FILE"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(oDataSet: ref oDSTemp, strParameter: "ON_ADDING_DELETE_LOCAL_FILE", oDataType: CEnumerator.DBManager.DataTypes.Short, strValue: oDsInput.Tables["INPUT_MAIN"].Rows[0]["ON_ADDING_DELETE_LOCAL_FILE"].ToString(), oDBOperator: CEnumerator.DBManager.DBOperators.OP_UPDATE);
                }

                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ATTACH_TRANSMITTAL_REPORT"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["ATTACH_TRANSMITTAL_REPORT"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(oDataSet: ref oDSTemp, strParameter: "ATTACH_TRANSMITTAL_REPORT", oDataType: CEnumerator.DBManager.DataTypes.Short, strValue: oDsInput.Tables["INPUT_MAIN"].Rows[0]["ATTACH_TRANSMITTAL_REPORT"].ToString(), oDBOperator: CEnumerator.DBManager.DBOperators.OP_UPDATE);
                }

                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["NO_TIME_LOGS"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["NO_TIME_LOGS"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(oDataSet: ref oDSTemp, strParameter: "NO_TIME_LOGS", oDataType: CEnumerator.DBManager.DataTypes.Short, strValue: oDsInput.Tables["INPUT_MAIN"].Rows[0]["NO_TIME_LOGS"].ToString(), oDBOperator: CEnumerator.DBManager.DBOperators.OP_UPDATE);
                }

                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["MYDOC_DISPLAY_COUNT"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["MYDOC_DISPLAY_COUNT"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(oDataSet: ref oDSTemp, strParameter: "MYDOC_DISPLAY_COUNT", oDataType: CEnumerator.DBManager.DataTypes.Short, strValue: oDsInput.Tables["INPUT_MAIN"].Rows[0]["MYDOC_DISPLAY_COUNT"].ToString(), oDBOperator: CEnumerator.DBManager.DBOperators.OP_UPDATE);
                }

                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["AUTO_ARCHIVAL_DAYS"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["AUTO_ARCHIVAL_DAYS"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(oDataSet: ref oDSTemp, strParameter: "AUTO_ARCHIVAL_DAYS", oDataType: CEnumerator.DBManager.DataTypes.Short, strValue: oDsInput.Tables["INPUT_MAIN"].Rows[0]["AUTO_ARCHIVAL_DAYS"].ToString(), oDBOperator: CEnumerator.DBManager.DBOperators.OP_UPDATE);
                }

                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["AUTO_REFRESH_WS"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["AUTO_REFRESH_WS"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(oDataSet: ref oDSTemp, strParameter: "AUTO_REFRESH_WS", oDataType: CEnumerator.DBManager.DataTypes.Short, strValue: oDsInput.Tables["INPUT_MAIN"].Rows[0]["AUTO_REFRESH_WS"].ToString(), oDBOperator: CEnumerator.DBManager.DBOperators.OP_UPDATE);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXT_MAIL_EXPIRY_DAYS"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXT_MAIL_EXPIRY_DAYS"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(oDataSet: ref oDSTemp, strParameter: "EXT_MAIL_EXPIRY_DAYS", oDataType: CEnumerator.DBManager.DataTypes.Short, strValue: oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXT_MAIL_EXPIRY_DAYS"].ToString(), oDBOperator: CEnumerator.DBManager.DBOperators.OP_UPDATE);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["AUTO_MAIL_DEL_DAYS"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["AUTO_MAIL_DEL_DAYS"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(oDataSet: ref oDSTemp, strParameter: "AUTO_MAIL_DEL_DAYS", oDataType: CEnumerator.DBManager.DataTypes.Short, strValue: oDsInput.Tables["INPUT_MAIN"].Rows[0]["AUTO_MAIL_DEL_DAYS"].ToString(), oDBOperator: CEnumerator.DBManager.DBOperators.OP_UPDATE);
                }          
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["STARTUP_MODULE"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["STARTUP_MODULE"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(oDataSet: ref oDSTemp, strParameter: "STARTUP_MODULE", oDataType: CEnumerator.DBManager.DataTypes.Short, strValue: oDsInput.Tables["INPUT_MAIN"].Rows[0]["STARTUP_MODULE"].ToString(), oDBOperator: CEnumerator.DBManager.DBOperators.OP_UPDATE);
                }

                // PWD_LAST_EDITED_ON is set only together with a new encrypted password, so the
                // saved timestamp moves only when the password itself changes.
                if (strEncPassword.Length > 0)
                {
                    CSQLManager.MakeParm(oDataSet: ref oDSTemp, strParameter: "PASSWORD", oDataType: CEnumerator.DBManager.DataTypes.String, strValue: strEncPassword, oDBOperator: CEnumerator.DBManager.DBOperators.OP_UPDATE);
                    CSQLManager.MakeParm(oDataSet: ref oDSTemp, strParameter: "PWD_LAST_EDITED_ON", oDataType: CEnumerator.DBManager.DataTypes.DateTime, strValue: strCurrDate, oDBOperator: CEnumerator.DBManager.DBOperators.OP_UPDATE);
                }

                if (strEncStampPassword.Length > 0)
                {
                    // The stamp password follows the password rule but gets no timestamp, and it
                    // plays no part in the password history below.
                    CSQLManager.MakeParm(oDataSet: ref oDSTemp, strParameter: "STAMP_PASSWORD", oDataType: CEnumerator.DBManager.DataTypes.String, strValue: strEncStampPassword, oDBOperator: CEnumerator.DBManager.DBOperators.OP_UPDATE);
                }


                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ALERT_INTERVAL"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["ALERT_INTERVAL"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(oDataSet: ref oDSTemp, strParameter: "ALERT_INTERVAL", oDataType: CEnumerator.DBManager.DataTypes.Short, strValue: oDsInput.Tables["INPUT_MAIN"].Rows[0]["ALERT_INTERVAL"].ToString(), oDBOperator: CEnumerator.DBManager.DBOperators.OP_UPDATE);
                }

                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["WIND_ENABLED"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["WIND_ENABLED"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(oDataSet: ref oDSTemp, strParameter: "WIND_ENABLED", oDataType: CEnumerator.DBManager.DataTypes.Short, strValue: oDsInput.Tables["INPUT_MAIN"].Rows[0]["WIND_ENABLED"].ToString(), oDBOperator: CEnumerator.DBManager.DBOperators.OP_UPDATE);
                }

                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DEFAULT_SERVER_ID"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["DEFAULT_SERVER_ID"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(oDataSet: ref oDSTemp, strParameter: "DEFAULT_SERVER_ID", oDataType: CEnumerator.DBManager.DataTypes.Short, strValue: oDsInput.Tables["INPUT_MAIN"].Rows[0]["DEFAULT_SERVER_ID"].ToString(), oDBOperator: CEnumerator.DBManager.DBOperators.OP_UPDATE);
                }

                // Every write statement goes into this list, and the list runs as one batch in the
                // single ExecuteSQL call at the end.
                olstStmts = new List<String>();

                // oDSTemp has no tables if MakeParm was never called, so checking Tables.Count
                // first prevents an index error. When no setting was supplied, statement 1005 is
                // skipped completely.
                if (oDSTemp != null && oDSTemp.Tables.Count > 0 && oDSTemp.Tables[0].Rows.Count > 0)
                {
                    // The parameter DataSet becomes text through GetSetStatement, using the client
                    // time zone from the baton. That text is the first entry of the parameter list
                    // and the login is the second, matching the order passed to statement 1005.
                    strzPPMSettings = CSQLManager.GetSetStatement(oClientTimeZone: moBaton.clientTimeZone, oDataSet: oDSTemp);
                    olstxPPMStmts = new List<string>();
                    olstxPPMStmts.Add(strzPPMSettings);
                    olstxPPMStmts.Add(strLogin);
                    olstStmts.Add(CSQLManager.GetSQL(CEnumerator.Modules.UT, 1005, olstxPPMStmts));
                }

                //Check for Change Password / Password History
                if (strPassword.Length > 0)
                {
                    olstQueryStmts = new List<string>();
                    //Password History
                    olstParams = new List<string>();
                    olstParams.Add(strLogin);
                    // The history lookup (statement 68) runs immediately through GetData rather
                    // than being queued, because its SL_NO decides the sequence number of the new
                    // history row.
                    olstQueryStmts.Add(CSQLManager.GetSQL(CEnumerator.Modules.UT, 68, olstParams));

                    // bDistinct is false, so every row the lookup returns is kept. Only the first
                    // row is read below.
                    oDSTempDB = oDBManager.GetData(sSqlI: olstQueryStmts, bDistinct: false);

                    //if Password Exist
                    if (oDSTempDB != null && oDSTempDB.Tables.Count > 0 && oDSTempDB.Tables[0].Rows.Count > 0)
                    {
                        // SL_NO comes from the first returned row. A DBNull there makes
                        // Convert.ToInt32 throw, and the catch block turns that into an Error
                        // result.
                        iSLNo = Convert.ToInt32(oDSTempDB.Tables[0].Rows[0]["SL_NO"]);
                        // The number grows by one up to a cap of 10. Examples: SL_NO 3 becomes 4.
                        // SL_NO 10 or more queues statements 2001 and 1006 and then stays at 10.
                        if (iSLNo < 10)
                        {
                            iSLNo++;
                        }
                        else
                        {
                            //Delete old Entries
                            olstParams = new List<String>();
                            olstParams.Add(strLogin);
                            // Both statements get the same login-only parameter list. They sit in
                            // olstStmts before the new history row, so they come ahead of it in
                            // the batch.
                            olstStmts.Add(CSQLManager.GetSQL(CEnumerator.Modules.UT, 2001, olstParams));
                            olstStmts.Add(CSQLManager.GetSQL(CEnumerator.Modules.UT, 1006, olstParams));

                            //max
                            iSLNo = 10;
                        }
                        // A new DataSet replaces the settings parameters. Those are no longer
                        // needed, since their statement text was already built for statement 1005.
                        oDSTemp = new DataSet();
                        CSQLManager.MakeParm(oDataSet: ref oDSTemp, strParameter: "SL_NO", oDataType: CEnumerator.DBManager.DataTypes.Short, strValue: iSLNo.ToString(), oDBOperator: CEnumerator.DBManager.DBOperators.OP_UPDATE);
                        CSQLManager.MakeParm(oDataSet: ref oDSTemp, strParameter: "LOGIN_NAME", oDataType: CEnumerator.DBManager.DataTypes.String, strValue: strLogin, oDBOperator: CEnumerator.DBManager.DBOperators.OP_UPDATE);
                        // The history row stores the encrypted password, never the plaintext,
                        // together with the computed SL_NO and the login. GetSQL then builds its
                        // statement from the USER_RECENT_PASSWORD name and these parameters.
                        CSQLManager.MakeParm(oDataSet: ref oDSTemp, strParameter: "PASSWORD", oDataType: CEnumerator.DBManager.DataTypes.String, strValue: strEncPassword, oDBOperator: CEnumerator.DBManager.DBOperators.OP_UPDATE);

                        //Add to DB
                        olstStmts.Add(CSQLManager.GetSQL(strPXName: "USER_RECENT_PASSWORD", oDataSet: oDSTemp));

                    }
                }

                // Either mail-tracking value is enough to enter this branch. The other value may
                // be empty and is still passed as it is.
                if (strTrackMail.Length > 0 || strPromptTrackMail.Length > 0)
                {
                    oDSTemp = new DataSet();
                    // This login-only DataSet serves only as the filter for GetRowCount. The count
                    // runs against the database immediately, not as part of the queued batch.
                    CSQLManager.MakeParm(oDataSet: ref oDSTemp, strParameter: "LOGIN_NAME", oDataType: CEnumerator.DBManager.DataTypes.String, strValue: strLogin, oDBOperator: CEnumerator.DBManager.DBOperators.OP_UPDATE);
                    // IF record already exitst, then use previous storage method.
                    if (oDBManager.GetRowCount(TableName: "USER_PERSONAL_SETTINGS", FieldName: "LOGIN_NAME",
                            colNameValue: oDSTemp) > 0)
                    {
                        // If Data exists, then update
                        oDSTemp = new DataSet();
                        // When a row already exists for the login, the parameters are rebuilt with
                        // the login and both tracking flags, all with OP_UPDATE. The statement is
                        // then built from the USER_PERSONAL_SETTINGS name.
                        CSQLManager.MakeParm(oDataSet: ref oDSTemp, strParameter: "LOGIN_NAME",
                            oDataType: CEnumerator.DBManager.DataTypes.String, strValue: strLogin,
                            oDBOperator: CEnumerator.DBManager.DBOperators.OP_UPDATE);
                        CSQLManager.MakeParm(oDataSet: ref oDSTemp, strParameter: "TRACK_MAIL",
                            oDataType: CEnumerator.DBManager.DataTypes.Short, strValue: strTrackMail,
                            oDBOperator: CEnumerator.DBManager.DBOperators.OP_UPDATE);
                        CSQLManager.MakeParm(oDataSet: ref oDSTemp, strParameter: "PROMPT_TRACK_MAIL",
                            oDataType: CEnumerator.DBManager.DataTypes.Short, strValue: strPromptTrackMail,
                            oDBOperator: CEnumerator.DBManager.DBOperators.OP_UPDATE);
                        // The statement is queued only if the parameter DataSet actually holds
                        // rows, the same guard used for the settings statement.
                        if (oDSTemp != null && oDSTemp.Tables.Count > 0 && oDSTemp.Tables[0].Rows.Count > 0)
                        {
                            olstStmts.Add(CSQLManager.GetSQL(strPXName: "USER_PERSONAL_SETTINGS", oDataSet: oDSTemp));
                        }
                    }
                    else
                    {
                        // When no row exists for the login, statement 1007 is used instead. Its
                        // parameters are, in this order, the login, the track flag and the prompt
                        // flag.
                        olstxPPMStmts = new List<String>();
                        olstxPPMStmts.Add(strLogin);
                        olstxPPMStmts.Add(strTrackMail);
                        olstxPPMStmts.Add(strPromptTrackMail);

                        olstStmts.Add(CSQLManager.GetSQL(CEnumerator.Modules.UT, 1007, olstxPPMStmts));

                    }
                }

                // All queued statements are sent in one call. A result other than Successful
                // returns Error, and the finally block still runs.
                if (oDBManager.ExecuteSQL(oSQL: olstStmts) != CEnumerator.ReturnCode.Successful)
                {
                    oReturnCode = CEnumerator.ReturnCode.Error;
                    return oReturnCode;
                }
            }
            catch (Exception ex)
            {
                // Any exception while reading input, encrypting, querying or queueing ends here.
                // The queued statements have not been run yet, so nothing from this call is
                // written. The result is Error.
                oReturnCode = CEnumerator.ReturnCode.Error;
                // olstStmts is reused to carry the exception message as the single parameter of UT
                // message 1, sub-id 1. That message is added to moBaton.Messages as a level-1
                // Error with no location, line or column.
                olstStmts = new List<String>();
                olstStmts.Add(ex.Message);
                moBaton.Messages.Add(messages: CMsgManager.GetMessage(intModule: CEnumerator.Modules.UT, i: 1, forParams: olstStmts, subId: 1), MessageLocation: "", MessageLine: -1, MessageColumn: -1, Terminator: "", MessageLevel: 1, MessageType: CEnumerator.MessageType.Error, returnCode: CEnumerator.ReturnCode.Error);
            }
            finally
            {
                // The End diagnosis always runs, whether the method returns early, fails in
                // ExecuteSQL, succeeds or catches an exception.
                oDiagnostics.WrenchDiagnosis(trigger: CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;

                // These lines only drop references held by locals. oReturnCode is a value type and
                // is untouched, so the return below still carries its result.
                oDBManager = null;
                oDSTemp = null;
                oDSTempDB = null;
                olstStmts = null;
                olstParams = null;
                olstQueryStmts = null;
                olstxPPMStmts = null;
                strTemp = null;
                strLogin = null;
                strPassword = null;
                strEncPassword = null;
                strExtMailPwd = null;
                strEncExtMailPwd = null;
                strStampPassword = null;
                strEncStampPassword = null;
                strCurrDate = null;
                strzPPMSettings = null;
                strTrackMail = null;
                strPromptTrackMail = null;
            }

            // The caller gets Successful only when validation passed, no exception occurred and
            // ExecuteSQL reported success.
            return oReturnCode;
        }

        /// <summary>
        /// Retrieves the schema for managing address books.
        /// </summary>
        /// <returns>The DataSet containing the schema for managing address books.</returns>
        public DataSet GetSchemaManageAddressBook()
        {
            // The diagnostics object shares the baton by reference. It is closed in finally, like
            // in ManagePersonalSettings.
            CDiagnostics oDiagnostics = new CDiagnostics(roBaton: ref this.moBaton);
            DataSet oDsSchema = null;
            DataTable oDataTable = null;

            // There is no catch here, so any exception reaches the caller after the End diagnosis
            // has been logged.
            try
            {
                oDiagnostics.WrenchDiagnosis(trigger: CEnumerator.DiagnosisTrigger.Begin);

                CTools _oTools = new CTools(roBaton: ref moBaton);

                // One variable holds each table in turn. A new DataTable is created after every
                // Tables.Add, because a DataTable can belong to only one DataSet, and adding the
                // same instance again would throw.
                oDataTable = new DataTable();
                oDsSchema = new DataSet();

                // INPUT_MAIN              
                oDataTable.TableName = "INPUT_MAIN";

                // Required
                _oTools.AddInputDataColumn(oDataTable: ref oDataTable, strColumnName: "PROCESS_ID", oType: CEnumerator.DBManager.DataTypes.Short, bIsNullable: false);
                // Required columns pass bIsNullable false. Optional columns below use the default
                // of AddInputDataColumn.
                _oTools.AddInputDataColumn(oDataTable: ref oDataTable, strColumnName: "OBJECT_TYPE", oType: CEnumerator.DBManager.DataTypes.Short, bIsNullable: false);
                _oTools.AddInputDataColumn(oDataTable: ref oDataTable, strColumnName: "OBJECT_ID", oType: CEnumerator.DBManager.DataTypes.String, bIsNullable: false);

                // Optional              
                _oTools.AddInputDataColumn(oDataTable: ref oDataTable, strColumnName: "OBJECT_SUB_TYPE", oType: CEnumerator.DBManager.DataTypes.Short);
                // End Optional

                oDsSchema.Tables.Add(oDataTable);

                // INPUT_ADD_EMAIL_ADDRESS needs only PROCESS_ID. Every contact field after it is
                // optional.
                oDataTable = new DataTable();

                // INPUT_ADD_EMAIL_ADDRESS
                oDataTable.TableName = "INPUT_ADD_EMAIL_ADDRESS";
                // Required             
                _oTools.AddInputDataColumn(oDataTable: ref oDataTable, strColumnName: "PROCESS_ID", oType: CEnumerator.DBManager.DataTypes.Short, bIsNullable: false);

                // Optional
                _oTools.AddInputDataColumn(oDataTable: ref oDataTable, strColumnName: "EMAIL_NAME", oType: CEnumerator.DBManager.DataTypes.String);
                _oTools.AddInputDataColumn(oDataTable: ref oDataTable, strColumnName: "EMAIL_ADDRESS", oType: CEnumerator.DBManager.DataTypes.String);
                _oTools.AddInputDataColumn(oDataTable: ref oDataTable, strColumnName: "DESIGNATION", oType: CEnumerator.DBManager.DataTypes.String);
                _oTools.AddInputDataColumn(oDataTable: ref oDataTable, strColumnName: "COMPANY", oType: CEnumerator.DBManager.DataTypes.String);
                _oTools.AddInputDataColumn(oDataTable: ref oDataTable, strColumnName: "PHONE", oType: CEnumerator.DBManager.DataTypes.String);
                // End Optional
                oDsSchema.Tables.Add(oDataTable);

                oDataTable = new DataTable();

                // INPUT_UPDATE_EMAIL_ADDRESS
                oDataTable.TableName = "INPUT_UPDATE_EMAIL_ADDRESS";
                // Required              
                _oTools.AddInputDataColumn(oDataTable: ref oDataTable, strColumnName: "PROCESS_ID", oType: CEnumerator.DBManager.DataTypes.Short, bIsNullable: false);
                // The update and remove tables both require EMAIL_ADDRESS_ID to identify the
                // existing entry. The add table has no such column.
                _oTools.AddInputDataColumn(oDataTable: ref oDataTable, strColumnName: "EMAIL_ADDRESS_ID", oType: CEnumerator.DBManager.DataTypes.Short, bIsNullable: false);

                // Optional
                _oTools.AddInputDataColumn(oDataTable: ref oDataTable, strColumnName: "EMAIL_NAME", oType: CEnumerator.DBManager.DataTypes.String);
                _oTools.AddInputDataColumn(oDataTable: ref oDataTable, strColumnName: "EMAIL_ADDRESS", oType: CEnumerator.DBManager.DataTypes.String);
                _oTools.AddInputDataColumn(oDataTable: ref oDataTable, strColumnName: "DESIGNATION", oType: CEnumerator.DBManager.DataTypes.String);
                _oTools.AddInputDataColumn(oDataTable: ref oDataTable, strColumnName: "COMPANY", oType: CEnumerator.DBManager.DataTypes.String);
                _oTools.AddInputDataColumn(oDataTable: ref oDataTable, strColumnName: "PHONE", oType: CEnumerator.DBManager.DataTypes.String);
                // End Optional
                oDsSchema.Tables.Add(oDataTable);

                oDataTable = new DataTable();

                // INPUT_REMOVE_EMAIL_ADDRESS
                oDataTable.TableName = "INPUT_REMOVE_EMAIL_ADDRESS";

                // Required               
                _oTools.AddInputDataColumn(oDataTable: ref oDataTable, strColumnName: "PROCESS_ID", oType: CEnumerator.DBManager.DataTypes.Short, bIsNullable: false);
                // For removal, EMAIL_ADDRESS_ID is required, and EMAIL_ADDRESS may optionally come
                // with it.
                _oTools.AddInputDataColumn(oDataTable: ref oDataTable, strColumnName: "EMAIL_ADDRESS_ID", oType: CEnumerator.DBManager.DataTypes.Short, bIsNullable: false);

                // Optional               
                _oTools.AddInputDataColumn(oDataTable: ref oDataTable, strColumnName: "EMAIL_ADDRESS", oType: CEnumerator.DBManager.DataTypes.String);
                // End Optional
                oDsSchema.Tables.Add(oDataTable);

                // Only INPUT_MAIN gets a primary key, on PROCESS_ID. Adding two rows with the same
                // PROCESS_ID to that table therefore raises a ConstraintException, while the other
                // three tables accept duplicates.
                oDsSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { (oDsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"]) };
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(trigger: CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oDataTable = null;
            }

            // The schema holds the four named tables with columns but no rows. Callers fill them
            // before sending a request.
            return oDsSchema;
        }
    }
}
