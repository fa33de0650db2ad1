/*
 * Imports new mail for one employee or client contact by POP3, IMAP or Exchange Web Services into
 * oDsMailDetails. The method first loads mail server, cloud and account settings. When SERVER_TYPE
 * marks this server as the central server, the import goes to the satellite FileManager web
 * service; otherwise CFileManager runs it locally, and Exchange with OAuth first obtains an access
 * token. FillRecipients then runs, inline images are embedded into each body and its saved mail
 * file, and one fetch log row is written per mail from a block of reserved ids. The finally block
 * records the exit diagnosis on every return path.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using PelvaNix.WrenchSatelliteFileServer;
using Wrench_DataContract;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CMail
    {

        /// <summary>
        /// Fetches new mail for the employee or client contact named by OBJECT_TYPE and OBJECT_ID
        /// in the INPUT_MAIN table, fills oDsMailDetails, and writes one fetch log row per fetched
        /// message. Returns ERROR on any failure, with the reason added to moBaton.Messages. When
        /// an import fails and INPUT_MAIN carries a non-blank NEW_MAIL_SERVER_UID, an EXCEPTION row
        /// for that UID is logged before returning.
        /// </summary>
        public CEnumerator.ReturnCode FetchMails(ref DataSet oDsInput, ref DataSet oDsMailDetails)
        {
            //Initialize variables used in diagnosis
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            // Assigned only inside the try block, after the entry diagnosis. This one instance
            // runs every settings query and every fetch log write in the method.
            CDBManager oDBManager;
            // Replaced by a fresh CFileManager before each local import and again before the
            // post-processing loop. Only the last instance is used for temp paths, content
            // extraction, base64 encoding and file rewrites.
            CFileManager oFileManager = new CFileManager(ref moBaton);
            // Used only to produce the FETCHED_ON timestamp, at minute accuracy in the standard
            // custom format, for every fetch log row this method writes.
            CTools oCTools = new CTools(ref moBaton);

            //Initialize variables used in client logic
            CEnumerator.ReturnCode iReturnCode = CEnumerator.ReturnCode.ERROR;

            // Holds the SERVER_TYPE and SERVER_URL row for moBaton.iServerId. SERVER_TYPE chooses
            // between the remote and local import paths, and SERVER_URL is passed to every import
            // call.
            DataSet dsDetails = null;

            // Holds the credentials row of the employee or client contact. It stays unset when
            // OBJECT_TYPE is neither of those two types.
            DataSet dsMaxIdServerDetails = null;
            // Holds the cloud settings row. It is read again in the OAuth branch for tenant,
            // client, scope and token URL, so it must stay populated until the fetch is done.
            DataSet dsInputParams = null;

            // Reused for each query as a one-item list holding the SQL text passed to GetData. In
            // the outer catch it instead carries the exception message as the argument of
            // FETCH_MAIL_EXCEPTION.
            List<string> oColumns = null;
            // Carries the object id as the single value substituted into the employee or client
            // contact credential SQL template.
            List<string> oValues = null;

            // These names are used twice: in the FilterFields column lists and as the keys when
            // reading the returned row. Both uses must name the same column, or the row lookup
            // throws.
            const String MAIL_SERVER_TYPE_COLUMN = "MAIL_SERVER_TYPE";
            const String MAIL_SERVER_NAME = "MAIL_FETCH_SERVER_NAME";
            const String MAIL_PORT = "MAIL_FETCH_PORT";
            // Column names for the employee credential query. The client contact query reads
            // IN_MAIL_ID and PASSWORD instead.
            const String MAIL_ID = "MAIL_ID";
            const String MAIL_PASSWORD = "MAIL_PASSWORD";
            const String PASSWORD = "PASSWORD";
            const String IN_MAIL_ID = "IN_MAIL_ID";
            // Server name and port are passed to the import calls as text exactly as stored;
            // nothing in this method parses the port.
            String sMailServer = String.Empty;
            String sPort = String.Empty;
            // Besides logging in to the mailbox, this value is written as MAIL_TO on every fetch
            // log row, whatever recipients the mail itself lists.
            String sMailID = String.Empty;
            // Holds the password after decryption. It stays empty when the stored value is blank
            // or when OBJECT_TYPE matched neither supported type.
            String sMailPassword = String.Empty;
            // The satellite server URL, passed to every import call. On the central server it is
            // also used to build the FileManager service URL.
            String sServerUrl = String.Empty;

            // Passed by ref to both InitializeService and the remote import call. It is joined
            // into the error text only after a failed import.
            String[] arrErrors = null;

            // Rebuilt as a new DataSet before every fetch log write, so parameters from one write
            // never carry into the next.
            DataSet dsExceptions = null;
            // Holds the first mail settings row, which supplies the server type, fetch server name
            // and fetch port.
            DataSet dsMailSettings = null;
            // The -1 does not survive parsing: int.TryParse sets 0 when SERVER_TYPE is missing or
            // not numeric. A value other than the central server type sends the import down the
            // local path.
            int iServerType = -1;
            int iProcessStatus = 0;
            // Starts as the first id of the reserved block and is incremented once per logged mail
            // row. On an import failure it instead holds the single id reserved for the exception
            // row.
            int iNextFetchLogId = -1;
            // MAIL_ID of the mail being processed. It links that mail to its rows in the
            // attachments table.
            int iAttachmentCid = -1;
            // A snapshot array of the current mail's attachment rows. Indexes into it stay valid
            // while rows are removed from the table.
            DataRow[] drCidRows;
            // First receives the bare base64 text from GenerateBase64String, then is rewritten as
            // the full data URI that replaces the inline token.
            String sMailContentId = String.Empty;
            // Working copy of the current mail's BODY_HTML. Every replacement is made here first
            // and copied back to the row only when something changed.
            String sMailContent = String.Empty;
            // Receives the content ids found after an attachment's inline source marker. In the
            // encoding catch it is reused to pass the exception message to the message lookup.
            List<string> sContentIds = new List<string>();
#pragma warning disable 219
            List<string> sContentIdStartAndEnd = new List<string>();
#pragma warning restore 219
            // The number of mail rows, fixed before the loop. Only attachment rows are removed
            // inside the loop, so this count remains valid throughout.
            int iMailRows = 0;
            String sErrorString = String.Empty;
            // Cleared per mail so a short message from one mail cannot be written onto a later
            // mail that yields none.
            String sShortMessage = String.Empty;
            // Built from the temp folder and only the file name of MAIL_FILE_PATH. Any directory
            // stored in the row is ignored.
            String sMailFilePath = String.Empty;
            // Likewise built from the temp folder and only the file name part of
            // ATTACHMENT_FILE_PATH.
            String sAttachmentFilePath = String.Empty;
            // The attachment's FILE_NAME. It is part of every inline search string and supplies
            // the image subtype of the data URI.
            String sAttachmentFileName = String.Empty;
            // The exact token searched for in the body and replaced by the data URI.
            String sAttachmentContentId = String.Empty;
            // Set to 1 when at least one image of the current mail was embedded. It is reset to 0
            // at the start of each mail.
            int iAttachmentChanged = 0;
            // Parsed from FETCH_MAIL_AUTHENTICATION_TYPE. Only the Exchange branch reads it, to
            // choose between basic authentication and an OAuth token.
            int iAuthenticationType = -1;
            // Filled only in the OAuth branch from the cloud settings row and the decrypted client
            // secret.
            Wrench_DataContract.Mail.OAuthDetails oOAuthDetails = null;
            // Filled by GetOAuthAccessToken and passed to the OAuth Exchange import in place of a
            // password.
            String sAccessToken = String.Empty;
            // Decrypted as soon as it is read, whatever server type is configured. This means a
            // non-blank secret is always decrypted, even for POP3 or IMAP.
            String sClientSecret = String.Empty;
            // Temp folder from CFileManager. Each mail's saved file and each attachment file are
            // looked up in this folder by file name.
            String sAttachmentEmailPath = String.Empty;
            // Appended to the cloud settings field list so that the authentication type arrives in
            // the same row as the OAuth settings.
            const string MAIL_AUTHENTICATION_TYPE_COLUMN = "FETCH_MAIL_AUTHENTICATION_TYPE";

            // Every step runs inside this try block. Early returns still pass through the finally
            // block, so the exit diagnosis is recorded on every path.
            try
            {
                #region Initialize Diagnosis

                //Diagnosis Attempt - Start
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DIAG_ENTRY);
                // Created only after the entry diagnosis has been recorded.
                oDBManager = new CDBManager(ref moBaton);

                // The INPUT_MAIN lookup throws if that table is missing but another table exists.
                // The outer catch then reports the failure.
                if (oDsInput == null || oDsInput.Tables.Count <= 0 || oDsInput.Tables["INPUT_MAIN"].Rows.Count <= 0)
                {
                    //Get Error Message
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MAIL, 2));
                    // iReturnCode is still ERROR here. Message 2 of the MAIL module is shared by
                    // this check and the mail settings, cloud settings and server detail checks
                    // below, so the text alone does not say which lookup came back empty.
                    return iReturnCode;

                }

                // No message is added here. Any reason for a failed validation comes from
                // ValidateFetchMails itself.
                if (ValidateFetchMails(ref oDsInput) != CEnumerator.ReturnCode.SUCCESS)
                {
                    return iReturnCode;
                }
                // TryParse leaves 0 when the value does not parse. A type of 0 matches neither
                // branch below, and an id of 0 is still used in the queries and the log.
                int.TryParse(oDsInput.Tables[0].Rows[0]["OBJECT_TYPE"].ToString(), out int iType);
                // These reads use the first table by position, while the checks above use
                // INPUT_MAIN by name. They refer to the same table only when INPUT_MAIN is the
                // first table in oDsInput.
                int.TryParse(oDsInput.Tables[0].Rows[0]["OBJECT_ID"].ToString(), out int iObjectId);

                oColumns = new List<string>();
                dsMailSettings = new DataSet();
                // The FETCH_MAIL_SETTINGS template is passed through FilterFields with the three
                // columns read below.
                oColumns.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.MAIL,
                    CEnumerator.Mail.SQLs.FETCH_MAIL_SETTINGS), $"{MAIL_SERVER_TYPE_COLUMN}, {MAIL_SERVER_NAME}, {MAIL_PORT}"));
               
                // GetData receives the list of SQL texts. Only the first returned table, and only
                // its first row, is used.
                dsMailSettings = oDBManager.GetData(oColumns);
                if (dsMailSettings == null || dsMailSettings.Tables.Count <= 0 ||
                   dsMailSettings.Tables[0].Rows.Count <= 0)
                {
                    //Get Error Message
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MAIL, 2));
                    return iReturnCode;
                }

                // Only the first settings row is used. A missing or unparsable server type leaves
                // 0, which selects none of the fetch branches.
                int.TryParse(dsMailSettings.Tables[0].Rows[0][MAIL_SERVER_TYPE_COLUMN].ToString(), out int iSettingsFetchMailServerType);
                // Read as text and passed on unchanged. An empty value still reaches the import
                // calls.
                sMailServer = dsMailSettings.Tables[0].Rows[0][MAIL_SERVER_NAME].ToString();
                sPort = dsMailSettings.Tables[0].Rows[0][MAIL_PORT].ToString();


                oColumns = new List<string>();
                dsInputParams = new DataSet();
                // Cloud settings are queried for every server type, not only for Exchange.
                oColumns.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.MAIL,
                        CEnumerator.Mail.SQLs.FETCH_MAIL_CLOUD_SETTINGS), "CLIENT_ID, TENANT_ID, CLIENT_SECRET,SCOPE, OAUTH_TOKEN_URL," +
                        MAIL_AUTHENTICATION_TYPE_COLUMN));
                dsInputParams = oDBManager.GetData(oColumns);
                if (dsInputParams == null || dsInputParams.Tables.Count <= 0 ||
                      dsInputParams.Tables[0].Rows.Count <= 0)
                {
                    //Get Error Message
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MAIL, 2));
                    // Because this check runs before the server type is consulted, a missing cloud
                    // settings row stops POP3 and IMAP fetches as well as Exchange.
                    return iReturnCode;
                }

                sClientSecret = dsInputParams.Tables[0].Rows[0]["CLIENT_SECRET"].ToString();
                // An unparsable value leaves 0, which matches neither Exchange branch. An Exchange
                // fetch then imports nothing, yet still reaches FillRecipients with the empty
                // schema.
                int.TryParse(dsInputParams.Tables[0].Rows[0][MAIL_AUTHENTICATION_TYPE_COLUMN].ToString(), out iAuthenticationType);
                // Decryption is skipped when the stored value is blank, so an empty secret or
                // password stays empty rather than being passed to DecryptString.
                if (sClientSecret.Trim().Length > 0)
                {
                    // A new CCryptography is created for each decryption, sharing moBaton with the
                    // rest of the method.
                    sClientSecret = new CCryptography(ref moBaton).DecryptString(sClientSecret);
                }
                // Only employees and client contacts have credentials looked up. Any other
                // OBJECT_TYPE leaves the mail id and password empty and still goes on to fetch.
                if (iType == (int)CEnumerator.AddressBook.Types.EMPLOYEE)
                {
                    // The object id is the only value substituted into the employee SQL template.
                    oColumns = new List<string>();
                    dsMaxIdServerDetails = new DataSet();
                    oValues = new List<string>();
                    oValues.Add(iObjectId.ToString());
                    oColumns.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.EMPLOYEE,
                     CEnumerator.Employee.SQLs.SELECT_MAIL_SERVER_SETTINGS, oValues),
                     "MAIL_ID, MAIL_PASSWORD"));
                    // Only the MAIL_ID and MAIL_PASSWORD columns are requested through
                    // FilterFields.
                    dsMaxIdServerDetails = oDBManager.GetData(oColumns);
                    // Row 0 is read without checking, so an employee with no mail settings row
                    // throws here and the outer catch reports FETCH_MAIL_EXCEPTION.
                    sMailID = dsMaxIdServerDetails.Tables[0].Rows[0][MAIL_ID].ToString();
                    // The stored password is kept encrypted until the blank check below.
                    sMailPassword = dsMaxIdServerDetails.Tables[0].Rows[0][MAIL_PASSWORD].ToString();

                    if (sMailPassword.Trim().Length > 0)
                    {
                        sMailPassword = new CCryptography(ref moBaton).DecryptString(sMailPassword);
                    }

                }
                else if (iType == (int)CEnumerator.AddressBook.Types.CLIENT_CONTACT)
                {
                    // Mirrors the employee branch, with a client account SQL template and
                    // different column names.
                    oColumns = new List<string>();
                    dsMaxIdServerDetails = new DataSet();
                    oValues = new List<string>();
                    oValues.Add(iObjectId.ToString());
                    oColumns.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.CLIENT_ACCOUNT,
                     CEnumerator.ClientAccount.SQLs.SELECT_CLIENT_CONTACT_MAIL_SETTINGS_DETAILS, oValues),
                     "IN_MAIL_ID, PASSWORD"));
                    dsMaxIdServerDetails = oDBManager.GetData(oColumns);
                    // As in the employee branch, an empty result throws here, and the outer catch
                    // reports FETCH_MAIL_EXCEPTION.
                    sMailID = dsMaxIdServerDetails.Tables[0].Rows[0][IN_MAIL_ID].ToString();
                    sMailPassword = dsMaxIdServerDetails.Tables[0].Rows[0][PASSWORD].ToString();

                    if (sMailPassword.Trim().Length > 0)
                    {
                        // A blank stored password stays empty rather than being decrypted.
                        sMailPassword = new CCryptography(ref moBaton).DecryptString(sMailPassword);
                    }
                }

                oColumns = new List<string>();
                dsDetails = null;
                // Looks up the server details for moBaton.iServerId, the server this code is
                // running on, and not the mail server.
                oColumns.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.SATELLITE_SERVER,
                CEnumerator.Common.SatelliteServer.SQLs.SELECT_SERVER_URL_TYPE, new List<string> { moBaton.iServerId.ToString() }),
                $"{CEnumerator.Common.SatelliteServer.Columns.SERVER_TYPE}, {CEnumerator.Common.SatelliteServer.Columns.SERVER_URL}"));
                dsDetails = oDBManager.GetData(oColumns);

                if (dsDetails == null || dsDetails.Tables.Count <= 0 ||
                  dsDetails.Tables[0].Rows.Count <= 0)
                {
                    //Get Error Message
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MAIL, 2));
                    // Nothing has been fetched or logged yet, and oDsMailDetails has not been
                    // assigned by this method.
                    return iReturnCode;
                }

                // The column enum values are converted to strings to act as the data row column
                // names.
                sServerUrl = dsDetails.Tables[0].Rows[0][CEnumerator.Common.SatelliteServer.Columns.SERVER_URL.ToString()].ToString();
                // A blank or non-numeric SERVER_TYPE becomes 0 and selects the local import path.
                int.TryParse(dsDetails.Tables[0].Rows[0][CEnumerator.Common.SatelliteServer.Columns.SERVER_TYPE.ToString()].ToString(), out iServerType);

                // The schema is created before any fetch, so callers always get a structured
                // DataSet back once this point is reached, even on a later failure.
                oDsMailDetails = GetMailSchema();
                #endregion

                #region Fetch Mail
                #region POP 3 Mail
                // Only one of the three server type branches runs. A server type matching none of
                // them fetches nothing and continues with the empty schema.
                if (iSettingsFetchMailServerType == (int)CEnumerator.Mail.FetchMailServerTypes.POP3_MAIL)
                {
                    // On the central server the import runs remotely through the satellite
                    // FileManager web service. Every other server type imports locally through
                    // CFileManager.
                    if (iServerType == (int)CEnumerator.General.Module.CENTRAL_SERVER)                                { //As the calling module is central, we can safely call satellite server if mail server type is satellite
                        // This local try catches failures of the web service calls. The exception
                        // text is added as is, without the FETCH_MAIL_EXCEPTION wrapper, and no
                        // exception log row is written.
                        try
                        {
                            // A service URL whose page is WrenchENTService.asmx, in any letter
                            // case, becomes the same URL with FileManager.asmx as the page. A URL
                            // without that page name is used unchanged.
                            FileManager oSatelliteFileManager = new FileManager
                            {
                                Timeout = -1,
                                Url = Regex.Replace(sServerUrl, "WrenchENTService.asmx", "FileManager.asmx",
                                    RegexOptions.IgnoreCase)
                            };
                            // Passes the caller's token from moBaton before the import. The import
                            // call follows on the next line, whatever InitializeService returns.
                            oSatelliteFileManager.InitializeService(moBaton.msToken, ref arrErrors);
                            // The remote call returns an int that is compared with the SUCCESS
                            // code. oDsInput and oDsMailDetails are passed by ref, so the service
                            // result can replace the schema set above.
                            if (oSatelliteFileManager.ImportPOP3MailsUsingMailBee(ref moBaton.msToken, ref oDsInput,
                                    sMailServer, sPort, sMailID, sMailPassword, sServerUrl, ref oDsMailDetails,
                                    ref arrErrors) != (int)CEnumerator.ReturnCode.SUCCESS)
                            {
                                // The remote path reports failures through arrErrors, which are
                                // copied into moBaton.Messages here. The local path instead reads
                                // moBaton.Messages, which the local import fills directly.
                                if (arrErrors != null && arrErrors.Length > 0)
                                {
                                    // With two errors, the joined text is the first error, a comma
                                    // and then the second, with no added space.
                                    sErrorString = string.Join(",", arrErrors);
                                    moBaton.Messages.Add(sErrorString);
                                }

                                // An exception row is written only when INPUT_MAIN has a
                                // NEW_MAIL_SERVER_UID column and its value is not blank. A failure
                                // without it returns without any log write.
                                if (oDsInput.Tables[CEnumerator.Mail.Constants.INPUT_MAIN].Columns.Contains(CEnumerator.CBizParam.NEW_MAIL_SERVER_UID)
                                  && oDsInput.Tables[CEnumerator.Mail.Constants.INPUT_MAIN].Rows[0][CEnumerator.CBizParam.NEW_MAIL_SERVER_UID].ToString().Trim().Length > 0)
                                {
                                    //Get Next Mail Fetch Log Id
                                    iNextFetchLogId = GetNextId(CEnumerator.Mail.Identifier.MAIL_FETCH_LOG, 1);
                                    dsExceptions = new DataSet();
                                    // Each MakeParm call adds one named, typed value to
                                    // dsExceptions. GetSQL then builds the fetch log statement
                                    // from this set.
                                    CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.MAIL_FETCH_LOG_ID, CEnumerator.DBManager.DataTypes.INT, iNextFetchLogId.ToString());
                                    // The failing mail is identified by the UID supplied in
                                    // INPUT_MAIN, since no mail row exists to take it from.
                                    CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.UNIQUE_MAIL_ID, CEnumerator.DBManager.DataTypes.VARCHAR, oDsInput.Tables[CEnumerator.Mail.Constants.INPUT_MAIN].Rows[0][CEnumerator.CBizParam.NEW_MAIL_SERVER_UID].ToString());
                                    CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.OBJECT_ID, CEnumerator.DBManager.DataTypes.INT, iObjectId.ToString());
                                    CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.OBJECT_TYPE, CEnumerator.DBManager.DataTypes.INT, iType.ToString());
                                    CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.PROCESS_STATUS, CEnumerator.DBManager.DataTypes.INT, ((int)CEnumerator.Mail.ProcessStatus.EXCEPTION).ToString());
                                    CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.FETCHED_BY, CEnumerator.DBManager.DataTypes.INT, moBaton.iUserId.ToString());
                                    // Minute accuracy matches the smalldatetime type declared for
                                    // this column.
                                    CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.FETCHED_ON, CEnumerator.DBManager.DataTypes.SMALLDATETIME, oCTools.GetDate(CEnumerator.TimeAccuracy.MINUTE, false, CEnumerator.Utilities.CustomDateFormat.STANDARD));
                                    // Empty when the service returned no errors, so the row can
                                    // record an exception with no text.
                                    CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.ERROR, CEnumerator.DBManager.DataTypes.VARCHAR, sErrorString);
                                    CSQLManager.MakeParm(ref dsExceptions, CEnumerator.CBizParam.LOGIN_ID, CEnumerator.DBManager.DataTypes.INT, moBaton.miLoginId.ToString());
                                    oDBManager.ExecuteSQL(
                                        CSQLManager.GetSQL(CEnumerator.Mail.MailFetchLog.TABLE_NAME,
                                            dsExceptions));
                                }
                                // oDsMailDetails may already hold whatever the remote call
                                // returned, but the caller receives ERROR.
                                return iReturnCode;
                            }
                        }
                        catch (Exception ex)
                        {
                            // Covers exceptions from building the proxy, from InitializeService
                            // and from the import call.
                            moBaton.Messages.Add(ex.Message);
                            return (iReturnCode);
                        }
                    }
                    else
                    {
                        oFileManager = new CFileManager(ref moBaton);
                        // The local import takes no token or error array. It reports failures
                        // through moBaton.Messages.
                        if (oFileManager.ImportPOP3MailsUsingMailBee(ref oDsInput, sMailServer, sPort, sMailID, sMailPassword, sServerUrl, ref oDsMailDetails) != CEnumerator.ReturnCode.SUCCESS)
                        {
                            // When the import added no message, sErrorString keeps the empty
                            // string set at declaration.
                            if (moBaton.Messages.Count > 0)
                            {
                                // Joins every message in moBaton.Messages, including any added
                                // before this call, into the text of the logged error.
                                sErrorString = string.Join(",", moBaton.Messages);
                            }

                            // The exception row built here matches the remote path's row field for
                            // field. Only the source of the ERROR text differs.
                            if (oDsInput.Tables[CEnumerator.Mail.Constants.INPUT_MAIN].Columns.Contains(CEnumerator.CBizParam.NEW_MAIL_SERVER_UID)
                                  && oDsInput.Tables[CEnumerator.Mail.Constants.INPUT_MAIN].Rows[0][CEnumerator.CBizParam.NEW_MAIL_SERVER_UID].ToString().Trim().Length > 0)
                            {
                                //Get Next Mail Fetch Log Id
                                iNextFetchLogId = GetNextId(CEnumerator.Mail.Identifier.MAIL_FETCH_LOG, 1);
                                dsExceptions = new DataSet();
                                CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.MAIL_FETCH_LOG_ID, CEnumerator.DBManager.DataTypes.INT, iNextFetchLogId.ToString());
                                CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.UNIQUE_MAIL_ID, CEnumerator.DBManager.DataTypes.VARCHAR, oDsInput.Tables[CEnumerator.Mail.Constants.INPUT_MAIN].Rows[0][CEnumerator.CBizParam.NEW_MAIL_SERVER_UID].ToString());
                                CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.OBJECT_ID, CEnumerator.DBManager.DataTypes.INT, iObjectId.ToString());
                                CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.OBJECT_TYPE, CEnumerator.DBManager.DataTypes.INT, iType.ToString());
                                CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.PROCESS_STATUS, CEnumerator.DBManager.DataTypes.INT, ((int)CEnumerator.Mail.ProcessStatus.EXCEPTION).ToString());
                                CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.FETCHED_BY, CEnumerator.DBManager.DataTypes.INT, moBaton.iUserId.ToString());
                                CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.FETCHED_ON, CEnumerator.DBManager.DataTypes.SMALLDATETIME, oCTools.GetDate(CEnumerator.TimeAccuracy.MINUTE, false, CEnumerator.Utilities.CustomDateFormat.STANDARD));
                                CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.ERROR, CEnumerator.DBManager.DataTypes.VARCHAR, sErrorString);
                                CSQLManager.MakeParm(ref dsExceptions, CEnumerator.CBizParam.LOGIN_ID, CEnumerator.DBManager.DataTypes.INT, moBaton.miLoginId.ToString());
                                // A failure in this write throws into the outer catch and replaces
                                // the ERROR return with the generic FETCH_MAIL_EXCEPTION message.
                                oDBManager.ExecuteSQL(
                                    CSQLManager.GetSQL(CEnumerator.Mail.MailFetchLog.TABLE_NAME,
                                        dsExceptions));
                            }

                            // Returns ERROR after the exception row, leaving oDsMailDetails as the
                            // local import left it.
                            return iReturnCode;
                        }
                    }
                }
                #endregion POP 3 Mail

                #region IMAP mail
                else if (iSettingsFetchMailServerType == (int)CEnumerator.Mail.FetchMailServerTypes.IMAP_MAIL)
                {
                    // The same routing as in the POP3 branch: the central server delegates to the
                    // satellite service, and every other server type imports locally.
                    if (iServerType == (int)CEnumerator.General.Module.CENTRAL_SERVER)                                { //As the calling module is central, we can safely call satellite server if mail server type is satellite
                        // As in POP3, an exception here returns its raw message and skips the
                        // exception log row.
                        try
                        {
                            FileManager oSatelliteFileManager = new FileManager
                            {
                                Timeout = -1,
                                Url = Regex.Replace(sServerUrl, "WrenchENTService.asmx", "FileManager.asmx",
                                    RegexOptions.IgnoreCase)
                            };
                            // Initializes the remote service with the caller's token before the
                            // IMAP import.
                            oSatelliteFileManager.InitializeService(moBaton.msToken, ref arrErrors);
                            // Same arguments as the POP3 remote call; only the import method
                            // differs.
                            if (oSatelliteFileManager.ImportIMAPMailsUsingMailBee(ref moBaton.msToken, ref oDsInput,
                                    sMailServer, sPort, sMailID, sMailPassword, sServerUrl, ref oDsMailDetails,
                                    ref arrErrors) != (int)CEnumerator.ReturnCode.SUCCESS)
                            {
                                // Remote errors are joined with commas and also added to
                                // moBaton.Messages as one message.
                                if (arrErrors != null && arrErrors.Length > 0)
                                {
                                    sErrorString = string.Join(",", arrErrors);
                                    moBaton.Messages.Add(sErrorString);
                                }

                                // The same NEW_MAIL_SERVER_UID condition guards the IMAP exception
                                // row.
                                if (oDsInput.Tables[CEnumerator.Mail.Constants.INPUT_MAIN].Columns.Contains(CEnumerator.CBizParam.NEW_MAIL_SERVER_UID)
                                  && oDsInput.Tables[CEnumerator.Mail.Constants.INPUT_MAIN].Rows[0][CEnumerator.CBizParam.NEW_MAIL_SERVER_UID].ToString().Trim().Length > 0)
                                {
                                    //Get Next Mail Fetch Log Id
                                    iNextFetchLogId = GetNextId(CEnumerator.Mail.Identifier.MAIL_FETCH_LOG, 1);
                                    dsExceptions = new DataSet();
                                    CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.MAIL_FETCH_LOG_ID, CEnumerator.DBManager.DataTypes.INT, iNextFetchLogId.ToString());
                                    CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.UNIQUE_MAIL_ID, CEnumerator.DBManager.DataTypes.VARCHAR, oDsInput.Tables[CEnumerator.Mail.Constants.INPUT_MAIN].Rows[0][CEnumerator.CBizParam.NEW_MAIL_SERVER_UID].ToString());
                                    CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.OBJECT_ID, CEnumerator.DBManager.DataTypes.INT, iObjectId.ToString());
                                    CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.OBJECT_TYPE, CEnumerator.DBManager.DataTypes.INT, iType.ToString());
                                    CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.PROCESS_STATUS, CEnumerator.DBManager.DataTypes.INT, ((int)CEnumerator.Mail.ProcessStatus.EXCEPTION).ToString());
                                    CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.FETCHED_BY, CEnumerator.DBManager.DataTypes.INT, moBaton.iUserId.ToString());
                                    CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.FETCHED_ON, CEnumerator.DBManager.DataTypes.SMALLDATETIME, oCTools.GetDate(CEnumerator.TimeAccuracy.MINUTE, false, CEnumerator.Utilities.CustomDateFormat.STANDARD));
                                    CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.ERROR, CEnumerator.DBManager.DataTypes.VARCHAR, sErrorString);
                                    CSQLManager.MakeParm(ref dsExceptions, CEnumerator.CBizParam.LOGIN_ID, CEnumerator.DBManager.DataTypes.INT, moBaton.miLoginId.ToString());
                                    oDBManager.ExecuteSQL(
                                        CSQLManager.GetSQL(CEnumerator.Mail.MailFetchLog.TABLE_NAME,
                                            dsExceptions));
                                }
                                // The caller receives ERROR whether or not an exception row was
                                // written.
                                return iReturnCode;
                            }
                        }
                        catch (Exception ex)
                        {
                            // The raw service exception text is recorded and ERROR returned.
                            moBaton.Messages.Add(ex.Message);
                            return (iReturnCode);
                        }
                    }
                    else
                    {
                        oFileManager = new CFileManager(ref moBaton);
                        // Local IMAP import. Failures are read back from moBaton.Messages.
                        if (oFileManager.ImportIMAPMailsUsingMailBee(ref oDsInput, sMailServer, sPort, sMailID, sMailPassword, sServerUrl, ref oDsMailDetails) != CEnumerator.ReturnCode.SUCCESS)
                        {
                            // Every message already in moBaton.Messages is included in the logged
                            // error text.
                            if (moBaton.Messages.Count > 0)
                            {
                                sErrorString = string.Join(",", moBaton.Messages);
                            }

                            // An exception row is written only for a non-blank
                            // NEW_MAIL_SERVER_UID.
                            if (oDsInput.Tables[CEnumerator.Mail.Constants.INPUT_MAIN].Columns.Contains(CEnumerator.CBizParam.NEW_MAIL_SERVER_UID)
                                  && oDsInput.Tables[CEnumerator.Mail.Constants.INPUT_MAIN].Rows[0][CEnumerator.CBizParam.NEW_MAIL_SERVER_UID].ToString().Trim().Length > 0)
                            {
                                //Get Next Mail Fetch Log Id
                                iNextFetchLogId = GetNextId(CEnumerator.Mail.Identifier.MAIL_FETCH_LOG, 1);
                                dsExceptions = new DataSet();
                                CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.MAIL_FETCH_LOG_ID, CEnumerator.DBManager.DataTypes.INT, iNextFetchLogId.ToString());
                                CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.UNIQUE_MAIL_ID, CEnumerator.DBManager.DataTypes.VARCHAR, oDsInput.Tables[CEnumerator.Mail.Constants.INPUT_MAIN].Rows[0][CEnumerator.CBizParam.NEW_MAIL_SERVER_UID].ToString());
                                CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.OBJECT_ID, CEnumerator.DBManager.DataTypes.INT, iObjectId.ToString());
                                CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.OBJECT_TYPE, CEnumerator.DBManager.DataTypes.INT, iType.ToString());
                                CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.PROCESS_STATUS, CEnumerator.DBManager.DataTypes.INT, ((int)CEnumerator.Mail.ProcessStatus.EXCEPTION).ToString());
                                CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.FETCHED_BY, CEnumerator.DBManager.DataTypes.INT, moBaton.iUserId.ToString());
                                CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.FETCHED_ON, CEnumerator.DBManager.DataTypes.SMALLDATETIME, oCTools.GetDate(CEnumerator.TimeAccuracy.MINUTE, false, CEnumerator.Utilities.CustomDateFormat.STANDARD));
                                CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.ERROR, CEnumerator.DBManager.DataTypes.VARCHAR, sErrorString);
                                CSQLManager.MakeParm(ref dsExceptions, CEnumerator.CBizParam.LOGIN_ID, CEnumerator.DBManager.DataTypes.INT, moBaton.miLoginId.ToString());
                                oDBManager.ExecuteSQL(
                                    CSQLManager.GetSQL(CEnumerator.Mail.MailFetchLog.TABLE_NAME,
                                        dsExceptions));
                            }

                            // Returns ERROR after the optional exception row.
                            return iReturnCode;
                        }
                    }
                }
                #endregion IMAP mail


                #region Exchange
                else if (iSettingsFetchMailServerType ==
                         (int)CEnumerator.Mail.FetchMailServerTypes.METHOD_EXCHANGE_WEB_SERVICE)
                {
                    // Exchange with basic authentication follows the same remote or local routing
                    // as POP3 and IMAP, using the EWS import calls.
                    if (iAuthenticationType == (int)CEnumerator.Mail.FetchMailAuthenticationTypes.BASIC_AUTHENTICATION)
                    {
                        if (iServerType == (int)CEnumerator.General.Module.CENTRAL_SERVER)                                { //As the calling module is central, we can safely call satellite server if mail server type is satellite
                            // Service failures here return the raw exception text without an
                            // exception log row.
                            try
                            {
                                FileManager oSatelliteFileManager = new FileManager
                                {
                                    Timeout = -1,
                                    Url = Regex.Replace(sServerUrl, "WrenchENTService.asmx", "FileManager.asmx",
                                        RegexOptions.IgnoreCase)
                                };
                                // The same token initialisation as the other remote paths.
                                oSatelliteFileManager.InitializeService(moBaton.msToken, ref arrErrors);
                                // Server name, port, mail id and decrypted password are passed, as
                                // in the POP3 and IMAP calls.
                                if (oSatelliteFileManager.ImportEWSMailsUsingMailBee(ref moBaton.msToken, ref oDsInput,
                                        sMailServer, sPort, sMailID, sMailPassword, sServerUrl, ref oDsMailDetails,
                                        ref arrErrors) != (int)CEnumerator.ReturnCode.SUCCESS)
                                {
                                    // The remote error list becomes both the logged error text and
                                    // one entry in moBaton.Messages.
                                    if (arrErrors != null && arrErrors.Length > 0)
                                    {
                                        sErrorString = string.Join(",", arrErrors);
                                        moBaton.Messages.Add(sErrorString);
                                    }

                                    // The exception row needs the NEW_MAIL_SERVER_UID column to
                                    // exist and hold a non-blank value.
                                    if (oDsInput.Tables[CEnumerator.Mail.Constants.INPUT_MAIN].Columns.Contains(CEnumerator.CBizParam.NEW_MAIL_SERVER_UID)
                                  && oDsInput.Tables[CEnumerator.Mail.Constants.INPUT_MAIN].Rows[0][CEnumerator.CBizParam.NEW_MAIL_SERVER_UID].ToString().Trim().Length > 0)
                                    {
                                        //Get Next Mail Fetch Log Id
                                        iNextFetchLogId = GetNextId(CEnumerator.Mail.Identifier.MAIL_FETCH_LOG, 1);
                                        dsExceptions = new DataSet();
                                        CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.MAIL_FETCH_LOG_ID, CEnumerator.DBManager.DataTypes.INT, iNextFetchLogId.ToString());
                                        CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.UNIQUE_MAIL_ID, CEnumerator.DBManager.DataTypes.VARCHAR, oDsInput.Tables[CEnumerator.Mail.Constants.INPUT_MAIN].Rows[0][CEnumerator.CBizParam.NEW_MAIL_SERVER_UID].ToString());
                                        CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.OBJECT_ID, CEnumerator.DBManager.DataTypes.INT, iObjectId.ToString());
                                        CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.OBJECT_TYPE, CEnumerator.DBManager.DataTypes.INT, iType.ToString());
                                        CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.PROCESS_STATUS, CEnumerator.DBManager.DataTypes.INT, ((int)CEnumerator.Mail.ProcessStatus.EXCEPTION).ToString());
                                        CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.FETCHED_BY, CEnumerator.DBManager.DataTypes.INT, moBaton.iUserId.ToString());
                                        CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.FETCHED_ON, CEnumerator.DBManager.DataTypes.SMALLDATETIME, oCTools.GetDate(CEnumerator.TimeAccuracy.MINUTE, false, CEnumerator.Utilities.CustomDateFormat.STANDARD));
                                        CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.ERROR, CEnumerator.DBManager.DataTypes.VARCHAR, sErrorString);
                                        CSQLManager.MakeParm(ref dsExceptions, CEnumerator.CBizParam.LOGIN_ID, CEnumerator.DBManager.DataTypes.INT, moBaton.miLoginId.ToString());
                                        oDBManager.ExecuteSQL(
                                            CSQLManager.GetSQL(CEnumerator.Mail.MailFetchLog.TABLE_NAME,
                                                dsExceptions));
                                    }
                                    // Returns ERROR after an unsuccessful remote EWS import.
                                    return iReturnCode;
                                }
                            }
                            catch (Exception ex)
                            {
                                moBaton.Messages.Add(ex.Message);
                                return (iReturnCode);
                            }
                        }
                        else
                        {
                            oFileManager = new CFileManager(ref moBaton);
                            // Local EWS import with basic credentials.
                            if (oFileManager.ImportEWSMailsUsingMailBee(ref oDsInput, sMailServer, sPort, sMailID,
                                    sMailPassword, sServerUrl, ref oDsMailDetails) != CEnumerator.ReturnCode.SUCCESS)
                            {
                                // The logged text gathers every message present at this point, not
                                // only those from the import.
                                if (moBaton.Messages.Count > 0)
                                {
                                    sErrorString = string.Join(",", moBaton.Messages);
                                }

                                // The same exception row condition as every other import failure.
                                if (oDsInput.Tables[CEnumerator.Mail.Constants.INPUT_MAIN].Columns.Contains(CEnumerator.CBizParam.NEW_MAIL_SERVER_UID)
                                  && oDsInput.Tables[CEnumerator.Mail.Constants.INPUT_MAIN].Rows[0][CEnumerator.CBizParam.NEW_MAIL_SERVER_UID].ToString().Trim().Length > 0)
                                {
                                    //Get Next Mail Fetch Log Id
                                    iNextFetchLogId = GetNextId(CEnumerator.Mail.Identifier.MAIL_FETCH_LOG, 1);
                                    dsExceptions = new DataSet();
                                    CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.MAIL_FETCH_LOG_ID, CEnumerator.DBManager.DataTypes.INT, iNextFetchLogId.ToString());
                                    CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.UNIQUE_MAIL_ID, CEnumerator.DBManager.DataTypes.VARCHAR, oDsInput.Tables[CEnumerator.Mail.Constants.INPUT_MAIN].Rows[0][CEnumerator.CBizParam.NEW_MAIL_SERVER_UID].ToString());
                                    CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.OBJECT_ID, CEnumerator.DBManager.DataTypes.INT, iObjectId.ToString());
                                    CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.OBJECT_TYPE, CEnumerator.DBManager.DataTypes.INT, iType.ToString());
                                    CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.PROCESS_STATUS, CEnumerator.DBManager.DataTypes.INT, ((int)CEnumerator.Mail.ProcessStatus.EXCEPTION).ToString());
                                    CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.FETCHED_BY, CEnumerator.DBManager.DataTypes.INT, moBaton.iUserId.ToString());
                                    CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.FETCHED_ON, CEnumerator.DBManager.DataTypes.SMALLDATETIME, oCTools.GetDate(CEnumerator.TimeAccuracy.MINUTE, false, CEnumerator.Utilities.CustomDateFormat.STANDARD));
                                    CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.ERROR, CEnumerator.DBManager.DataTypes.VARCHAR, sErrorString);
                                    CSQLManager.MakeParm(ref dsExceptions, CEnumerator.CBizParam.LOGIN_ID, CEnumerator.DBManager.DataTypes.INT, moBaton.miLoginId.ToString());
                                    oDBManager.ExecuteSQL(
                                        CSQLManager.GetSQL(CEnumerator.Mail.MailFetchLog.TABLE_NAME,
                                            dsExceptions));
                                }

                                // Returns ERROR after an unsuccessful local EWS import.
                                return iReturnCode;
                            }
                        }
                    }

                    //OAuth Authentication
                    else if (iAuthenticationType == (int)CEnumerator.Mail.FetchMailAuthenticationTypes.OAUTH_TOKEN)
                    {
                        // OAuth is supported only on servers that are not central. On the central
                        // server this branch does nothing, and the method carries on with an empty
                        // mail set and reports SUCCESS.
                        if (iServerType != (int)CEnumerator.General.Module.CENTRAL_SERVER)
                        {
                            // Tenant, client, scope and token URL are read as stored. Only the
                            // client secret was decrypted earlier.
                            oOAuthDetails = new Wrench_DataContract.Mail.OAuthDetails
                            {
                                TENANT_ID = dsInputParams.Tables[0].Rows[0]["TENANT_ID"].ToString(),
                                CLIENT_ID = dsInputParams.Tables[0].Rows[0]["CLIENT_ID"].ToString(),
                                CLIENT_SECRET = sClientSecret,
                                SCOPE = dsInputParams.Tables[0].Rows[0]["SCOPE"].ToString(),
                                TOKEN_URL = dsInputParams.Tables[0].Rows[0]["OAUTH_TOKEN_URL"].ToString()
                            };

                            // If no access token can be obtained, the method returns ERROR without
                            // writing an exception row to the fetch log.
                            if (GetOAuthAccessToken(oOAuthDetails, ref sAccessToken) !=
                                    CEnumerator.ReturnCode.SUCCESS)
                            {
                                // Any reason for the failure is whatever GetOAuthAccessToken added
                                // to moBaton.Messages.
                                return iReturnCode;
                            }

                            oFileManager = new CFileManager(ref moBaton);
                            // The OAuth import receives the access token and mail id instead of a
                            // server name, port or password. sServerUrl is still passed.
                            if (oFileManager.ImportEWSMailsUsingMailBeeOAuth(ref oDsInput, sAccessToken,
                                    sMailID, sServerUrl, ref oDsMailDetails) != CEnumerator.ReturnCode.SUCCESS)
                            {
                                // As on the other local paths, the error text is built from
                                // moBaton.Messages.
                                if (moBaton.Messages.Count > 0)
                                {
                                    sErrorString = string.Join(",", moBaton.Messages);
                                }

                                // The exception row is written under the same NEW_MAIL_SERVER_UID
                                // condition.
                                if (oDsInput.Tables[CEnumerator.Mail.Constants.INPUT_MAIN].Columns.Contains(CEnumerator.CBizParam.NEW_MAIL_SERVER_UID)
                                  && oDsInput.Tables[CEnumerator.Mail.Constants.INPUT_MAIN].Rows[0][CEnumerator.CBizParam.NEW_MAIL_SERVER_UID].ToString().Trim().Length > 0)
                                {
                                    //Get Next Mail Fetch Log Id
                                    iNextFetchLogId = GetNextId(CEnumerator.Mail.Identifier.MAIL_FETCH_LOG, 1);
                                    dsExceptions = new DataSet();
                                    CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.MAIL_FETCH_LOG_ID, CEnumerator.DBManager.DataTypes.INT, iNextFetchLogId.ToString());
                                    CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.UNIQUE_MAIL_ID, CEnumerator.DBManager.DataTypes.VARCHAR, oDsInput.Tables[CEnumerator.Mail.Constants.INPUT_MAIN].Rows[0][CEnumerator.CBizParam.NEW_MAIL_SERVER_UID].ToString());
                                    CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.OBJECT_ID, CEnumerator.DBManager.DataTypes.INT, iObjectId.ToString());
                                    CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.OBJECT_TYPE, CEnumerator.DBManager.DataTypes.INT, iType.ToString());
                                    CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.PROCESS_STATUS, CEnumerator.DBManager.DataTypes.INT, ((int)CEnumerator.Mail.ProcessStatus.EXCEPTION).ToString());
                                    CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.FETCHED_BY, CEnumerator.DBManager.DataTypes.INT, moBaton.iUserId.ToString());
                                    CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.FETCHED_ON, CEnumerator.DBManager.DataTypes.SMALLDATETIME, oCTools.GetDate(CEnumerator.TimeAccuracy.MINUTE, false, CEnumerator.Utilities.CustomDateFormat.STANDARD));
                                    CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.ERROR, CEnumerator.DBManager.DataTypes.VARCHAR, sErrorString);
                                    CSQLManager.MakeParm(ref dsExceptions, CEnumerator.CBizParam.LOGIN_ID, CEnumerator.DBManager.DataTypes.INT, moBaton.miLoginId.ToString());
                                    oDBManager.ExecuteSQL(
                                        CSQLManager.GetSQL(CEnumerator.Mail.MailFetchLog.TABLE_NAME,
                                            dsExceptions));
                                }

                                // Returns ERROR after an unsuccessful OAuth import.
                                return iReturnCode;
                            }
                        }
                    }
                }
                #endregion Exchange
                #endregion Fetch Mail
                #region Building Mail Data
                //Fill Recipients (Group Info);
                if (FillRecipients(ref oDsMailDetails) != CEnumerator.ReturnCode.SUCCESS)
                {
                    // Runs for every outcome of the fetch section, including one that imported
                    // nothing. A failure here returns ERROR after mails were imported but before
                    // any of them is logged.
                    return iReturnCode;
                }
                // Tables.Count is checked, but the table is then looked up by the MAIL_DETAILS
                // name. An empty mail table skips all post-processing and logging, and the method
                // still returns SUCCESS.
                if (oDsMailDetails != null && oDsMailDetails.Tables.Count > 0 && oDsMailDetails.Tables[CEnumerator.Mail.Constants.MAIL_DETAILS].Rows.Count > 0)
                {
                    // For example, three fetched mails give iMailRows 3.
                    iMailRows = oDsMailDetails.Tables[CEnumerator.Mail.Constants.MAIL_DETAILS].Rows.Count;
                    // This instance serves the whole loop: temp path, content extraction, base64
                    // encoding and file rewrites.
                    oFileManager = new CFileManager(ref moBaton);
                    // Reserves one fetch log id for each fetched row in a single call. The loop
                    // below hands them out in order by incrementing iNextFetchLogId, so this count
                    // must stay equal to the number of rows the loop logs.
                    iNextFetchLogId = GetNextId(CEnumerator.Mail.Identifier.MAIL_FETCH_LOG, iMailRows);
                    // Read once, so every mail and every attachment file is looked up in the same
                    // folder.
                    sAttachmentEmailPath = oFileManager.GetTempFilePath();
                    // The log id column is added when missing so each mail row can carry the id of
                    // the log row written for it.
                    if (!oDsMailDetails.Tables[CEnumerator.Mail.Constants.MAIL_DETAILS].Columns.Contains(
                        CEnumerator.Mail.MailFetchLog.Columns.MAIL_FETCH_LOG_ID.ToString()))
                    {
                        // Added as an int column, matching the int assigned to it at the end of
                        // each iteration.
                        oDsMailDetails.Tables[CEnumerator.Mail.Constants.MAIL_DETAILS].Columns.Add(
                            CEnumerator.Mail.MailFetchLog.Columns.MAIL_FETCH_LOG_ID.ToString(),
                            typeof(int));

                    }
                    // Each iteration rewrites the inline images of one mail and writes its log
                    // row. An exception anywhere in the loop ends it in the outer catch, so rows
                    // already logged stay written and the remaining reserved ids go unused.
                    for (int i = 0; i < iMailRows; i++)
                    {
                        // Every per-mail value is reset here, so nothing from the previous mail
                        // leaks into this one.
                        sShortMessage = String.Empty;
                        sMailFilePath = string.Empty;
                        iAttachmentChanged = 0;
                        sErrorString = string.Empty;
                        sMailContent = String.Empty;
                        // Get mail body from .eml file - block start

                        sMailFilePath = Path.Combine(sAttachmentEmailPath, Path.GetFileName(oDsMailDetails.Tables[CEnumerator.Mail.Constants.MAIL_DETAILS].Rows[i]["MAIL_FILE_PATH"].ToString()));
                        // The data row indexer never returns null; a DBNull value reads as an
                        // empty string, so this check lets every row through.
                        if (oDsMailDetails.Tables[CEnumerator.Mail.Constants.MAIL_DETAILS].Rows[i]["BODY_HTML"] != null)
                        {
                            // A DBNull body becomes an empty string, which yields no short message
                            // and no inline processing.
                            sMailContent = oDsMailDetails.Tables[CEnumerator.Mail.Constants.MAIL_DETAILS].Rows[i]["BODY_HTML"].ToString();
                            // When the saved file is missing, sErrorString stays empty. The file
                            // rewrite below also checks existence, so nothing is created.
                            if (System.IO.File.Exists(sMailFilePath))
                            {
                                // sErrorString is reused here to hold the raw text of the saved
                                // mail file, not an error. Inline images are substituted into this
                                // text as well as into BODY_HTML, and the text is written back to
                                // the file below. It is reset at the top of each iteration so that
                                // one mail's file text never reaches the next mail's file.
                                sErrorString = System.IO.File.ReadAllText(sMailFilePath);
                            }
                            // Derives a short text from the HTML body.
                            GetShortMessageFromHtml(ref sShortMessage, sMailContent);
                            // An empty result leaves SHORT_MESSAGE as the import set it.
                            if (sShortMessage.Length > 0)
                            {
                                oDsMailDetails.Tables[CEnumerator.Mail.Constants.MAIL_DETAILS].Rows[i]["SHORT_MESSAGE"] = sShortMessage;
                            }

                            // Inline processing runs only when the body contains at least one of
                            // the two inline source markers.
                            if (sMailContent.Contains(CEnumerator.Mail.Constants.ToBase64Fetch.INLINE_SRC_1) ||
                                    sMailContent.Contains(CEnumerator.Mail.Constants.ToBase64Fetch.INLINE_SRC_2))
                            {
                                // Attachments are matched to this mail by MAIL_ID. An unparsable
                                // id leaves 0 and selects only attachments whose MAIL_ID is 0.
                                Int32.TryParse(oDsMailDetails.Tables[CEnumerator.Mail.Constants.MAIL_DETAILS].Rows[i][
                                    CEnumerator.Mail.MailFetchLog.Columns.MAIL_ID.ToString()].ToString(), out iAttachmentCid);
                                // The filter compares MAIL_ID with the parsed number, so a mail
                                // whose MAIL_ID is 42 selects rows matching MAIL_ID=42.
                                drCidRows = oDsMailDetails.Tables[CEnumerator.Mail.Constants.ATTACHMENTS].Select(
                                    $"{CEnumerator.Mail.MailFetchLog.Columns.MAIL_ID}=" + iAttachmentCid);
                                //Now find all attachments for the current mail

                                int cidCount = drCidRows.Count();
                                // Visits every attachment of this mail, including those that are
                                // not referenced inline. Those simply find no token and are left
                                // alone.
                                for (int j = 0; j < cidCount; j++)
                                {
                                    // Cleared so content ids found for one attachment are not
                                    // applied to the next.
                                    sContentIds = new List<string>();
                                    sAttachmentContentId = String.Empty;
                                    sMailContentId = String.Empty;

                                    // Attachment files are likewise looked up by file name under
                                    // the same temp folder.
                                    sAttachmentFilePath = Path.Combine(sAttachmentEmailPath, Path.GetFileName(drCidRows[j][CEnumerator.Mail.AttachmentInfo.Columns.ATTACHMENT_FILE_PATH.ToString()].ToString()));
                                    // The file name, not its path, is what the body refers to.
                                    sAttachmentFileName = drCidRows[j][CEnumerator.Mail.AttachmentInfo.Columns.FILE_NAME.ToString()].ToString();

                                    // When both inline source forms are present, INLINE_SRC_1
                                    // takes precedence for every attachment, together with its
                                    // matching breaker. INLINE_SRC_2 and INLINE_BREAKER_2 are used
                                    // only when the first form is absent.
                                    if (sMailContent.Contains(CEnumerator.Mail.Constants.ToBase64Fetch.INLINE_SRC_1))
                                    {
                                        // Collects the text found between the marker followed by
                                        // the file name and INLINE_BREAKER, searched in the
                                        // current body, which may already include earlier
                                        // replacements.
                                        oFileManager.ExtractContentBetweenStrings(sMailContent, ref sContentIds, $"{CEnumerator.Mail.Constants.ToBase64Fetch.INLINE_SRC_1}{sAttachmentFileName}", CEnumerator.Mail.Constants.ToBase64Fetch.INLINE_BREAKER);
                                    }
                                    else
                                    {
                                        // The second marker form pairs with INLINE_BREAKER_2.
                                        oFileManager.ExtractContentBetweenStrings(sMailContent, ref sContentIds, $"{CEnumerator.Mail.Constants.ToBase64Fetch.INLINE_SRC_2}{sAttachmentFileName}", CEnumerator.Mail.Constants.ToBase64Fetch.INLINE_BREAKER_2);
                                    }

                                    // Builds the token as it appears in the body: the inline
                                    // header, then the file name, then the first content id found
                                    // after it, if any. Replacement is attempted only when this
                                    // exact text occurs in the body.
                                    sAttachmentContentId = ($"{CEnumerator.Mail.Constants.ToBase64Fetch.INLINE_HEADER}{sAttachmentFileName}").Trim();

                                    // When several content ids follow the same file name, only the
                                    // first is used.
                                    if (sContentIds != null && sContentIds.Count() > 0)
                                    {
                                        sAttachmentContentId = $"{sAttachmentContentId}{sContentIds[0]}".Trim();
                                    }

                                    // The token is always non-empty here, since it includes the
                                    // file name.
                                    if (sAttachmentContentId.Length > 0 && sMailContent.Contains(sAttachmentContentId))
                                    {
                                        // The try covers only the encoding and replacement of this
                                        // one attachment.
                                        try
                                        {
                                            //Render the attachment in base64 format in email body
                                            oFileManager.GenerateBase64String(sAttachmentFilePath, ref sMailContentId, ref sContentIdStartAndEnd);

                                            // An empty encoding leaves the body unchanged and
                                            // keeps the attachment row.
                                            if (sMailContentId.Length > 0)
                                            {
                                                // Builds a data URI whose image subtype comes from
                                                // the file extension without its dot. For example,
                                                // "logo.png" becomes "data:image/png;" followed by
                                                // the base64 marker, a comma and the encoded bytes.
                                                sMailContentId = $"data:image/{Path.GetExtension(sAttachmentFileName).Replace(".", "")};{CEnumerator.Mail.Constants.ToBase64Fetch.CONVERT_BASE64},{sMailContentId}";
                                                // String.Replace changes every occurrence of the
                                                // token, so repeated references to the same image
                                                // are all embedded.
                                                sMailContent = sMailContent.Replace(sAttachmentContentId, sMailContentId);
                                                // The same replacement is made in the saved file
                                                // text. When no file was found this text is empty
                                                // and nothing changes.
                                                sErrorString = sErrorString.Replace(sAttachmentContentId, sMailContentId);
                                                // Marks that the body and file must be written back
                                                // after the attachment loop.
                                                iAttachmentChanged = 1;
                                                // The attachment row is removed once its image has
                                                // been embedded in the body, so it is not kept as a
                                                // separate attachment. drCidRows is an array taken
                                                // before the loop, so removing a row from the table
                                                // does not shift the indexes being walked.
                                                oDsMailDetails.Tables[CEnumerator.Mail.Constants.ATTACHMENTS].Rows.Remove(drCidRows[j]);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // A failure to encode one attachment is recorded in
                                            // moBaton.Messages and the loop moves on to the next
                                            // attachment, so the mail is still logged.
                                            sContentIds = new List<string>();
                                            // The exception message becomes the single argument of
                                            // the FETCH_MAIL_EXCEPTION message.
                                            sContentIds.Add(ex.Message);
                                            // After this, the attachment row stays in the table
                                            // and the loop goes on to the next attachment.
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MAIL, CEnumerator.Mail.Errors.FETCH_MAIL_EXCEPTION, sContentIds));
                                        }
                                    }

                                }

                                // The mail file and BODY_HTML are rewritten only when at least one
                                // image was actually embedded. Otherwise the stored body and the
                                // file are left exactly as fetched.
                                if (iAttachmentChanged == 1)
                                {
                                    //Refresh the inline attachment mail body in the mails folder
                                    if (System.IO.File.Exists(sMailFilePath))
                                    {
                                        // Writes the updated file text through CFileManager,
                                        // replacing the fetched content.
                                        oFileManager.WriteAllText(sMailFilePath, sErrorString);
                                    }
                                    // Copies the updated body back into the mail row so callers
                                    // see the embedded images.
                                    oDsMailDetails.Tables[CEnumerator.Mail.Constants.MAIL_DETAILS].Rows[i][
                                    CEnumerator.Mail.MailFetchLog.Columns.BODY_HTML.ToString()] = sMailContent;
                                }
                            }
                        }
                        // Get mail body from .eml file - block end

                        dsExceptions = new DataSet();
                        // Uses the next id of the reserved block. With a block starting at 100 and
                        // three mails, the rows get 100, 101 and 102.
                        CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.MAIL_FETCH_LOG_ID, CEnumerator.DBManager.DataTypes.INT, iNextFetchLogId.ToString());
                        // UNIQUE_MAIL_ID takes the mail's MAIL_SERVER_UID, the same field that
                        // NEW_MAIL_SERVER_UID supplies on the exception rows.
                        CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.UNIQUE_MAIL_ID, CEnumerator.DBManager.DataTypes.VARCHAR, oDsMailDetails.Tables[CEnumerator.Mail.Constants.MAIL_DETAILS].Rows[i][CEnumerator.Mail.MailFetchLog.Columns.MAIL_SERVER_UID.ToString()].ToString());
                        // The subject is logged exactly as imported.
                        CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.SUBJECT, CEnumerator.DBManager.DataTypes.VARCHAR, oDsMailDetails.Tables[CEnumerator.Mail.Constants.MAIL_DETAILS].Rows[i][CEnumerator.Mail.MailFetchLog.Columns.SUBJECT.ToString()].ToString());
                        // MAIL_FROM takes the sender's display name from SENDER_NAME, not an
                        // address column.
                        CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.MAIL_FROM, CEnumerator.DBManager.DataTypes.VARCHAR, oDsMailDetails.Tables[CEnumerator.Mail.Constants.MAIL_DETAILS].Rows[i][CEnumerator.Mail.MailFetchLog.Columns.SENDER_NAME.ToString()].ToString());
                        // MAIL_TO is the fetching account's mail id, the same value for every row
                        // of this fetch.
                        CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.MAIL_TO, CEnumerator.DBManager.DataTypes.VARCHAR, sMailID);
                        // A received time containing "0001" is taken as the unset
                        // DateTime.MinValue and is logged as a null received date, since a
                        // smalldatetime column cannot hold year 1.
                        CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.RECEIVED_DATE, CEnumerator.DBManager.DataTypes.SMALLDATETIME, oDsMailDetails.Tables[CEnumerator.Mail.Constants.MAIL_DETAILS].Rows[i][CEnumerator.Mail.MailFetchLog.Columns.RECEIVED_TIME.ToString()].ToString().Contains("0001") ? null : oDsMailDetails.Tables[CEnumerator.Mail.Constants.MAIL_DETAILS].Rows[i][CEnumerator.Mail.MailFetchLog.Columns.RECEIVED_TIME.ToString()].ToString());
                        // iProcessStatus is never changed, so every fetched mail is logged with
                        // status 0.
                        CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.PROCESS_STATUS, CEnumerator.DBManager.DataTypes.INT, iProcessStatus.ToString());
                        // FETCHED_BY and LOGIN_ID come from moBaton for every row.
                        CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.FETCHED_BY, CEnumerator.DBManager.DataTypes.INT, moBaton.iUserId.ToString());
                        // Each row gets its own timestamp at minute accuracy, taken as the row is
                        // written.
                        CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.FETCHED_ON, CEnumerator.DBManager.DataTypes.SMALLDATETIME, oCTools.GetDate(CEnumerator.TimeAccuracy.MINUTE, false, CEnumerator.Utilities.CustomDateFormat.STANDARD));

                        CSQLManager.MakeParm(ref dsExceptions, CEnumerator.CBizParam.LOGIN_ID, CEnumerator.DBManager.DataTypes.INT, moBaton.miLoginId.ToString());
                        // OBJECT_ID and OBJECT_TYPE tie each log row to the account passed in
                        // INPUT_MAIN.
                        CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.OBJECT_ID, CEnumerator.DBManager.DataTypes.INT, iObjectId.ToString());

                        CSQLManager.MakeParm(ref dsExceptions, CEnumerator.Mail.MailFetchLog.Columns.OBJECT_TYPE, CEnumerator.DBManager.DataTypes.INT, iType.ToString());

                        // One write per mail. A failing write throws into the outer catch, so the
                        // method returns ERROR with the earlier rows already written.
                        oDBManager.ExecuteSQL(
                            CSQLManager.GetSQL(CEnumerator.Mail.MailFetchLog.TABLE_NAME,
                                dsExceptions));

                        // Stamps the row with the log id just written, then advances to the next
                        // reserved id.
                        oDsMailDetails.Tables[CEnumerator.Mail.Constants.MAIL_DETAILS].Rows[i][CEnumerator.Mail.MailFetchLog.Columns.MAIL_FETCH_LOG_ID.ToString()] = iNextFetchLogId;
                        // The increment comes after the stamp, so each row carries the id of its
                        // own log row.
                        iNextFetchLogId++;
                    }
                }
                #endregion

                //Success
                iReturnCode = CEnumerator.ReturnCode.SUCCESS;

            }
            catch (Exception ex)
            {
                // Any unexpected exception is reported as FETCH_MAIL_EXCEPTION. iReturnCode is
                // still ERROR at that point, so the method returns ERROR.
                oColumns = new List<string>();
                // Only the exception message is passed to the message lookup.
                oColumns.Add(ex.Message);
                // Whatever oDsMailDetails held when the exception occurred is left in place for
                // the caller.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MAIL, CEnumerator.Mail.Errors.FETCH_MAIL_EXCEPTION, oColumns));
            }
            finally
            {

                //Diagnosis Attempt - End
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DIAG_EXIT);

                // Runs after every return in the try block as well as after the catch. Only local
                // references are cleared; oDsInput and oDsMailDetails stay with the caller.
                oCDiagnostics = null;
                oFileManager = null;
                oDBManager = null;

                dsDetails = null;
                dsMailSettings = null;

                dsExceptions = null;
                dsInputParams = null;
                dsMaxIdServerDetails = null;

                oColumns = null;
                oValues = null;

            }
            // Reached only after the try or catch finishes without an early return. It gives
            // SUCCESS when the whole try block completed, and ERROR after an exception.
            return iReturnCode;
        }
    }
}
