/*
 * Builds empty DataSet schemas for mail operations and supplies helpers that allocate mail
 * identifiers, resolve a mail folder and check whether mail is required. Each schema builder
 * creates tables through CTools.AddInputDataColumn, keys every table named INPUT_MAIN on
 * PROCESS_ID, and reports any exception into moBaton.Messages instead of throwing, so it may
 * return a partly built DataSet. GetNextId holds the shared oLock mutex while it reads a
 * CONFIG_MAIL counter, then joins the native server id, a literal 0 and the counter into one
 * integer. GetMailFolder and GetNextId have no catch block, so their NucleusExceptions reach the
 * caller. Every method brackets its work with CDiagnostics entry and exit calls on the shared
 * moBaton.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CMessageClass;

namespace PelvaNix
{
    /// <summary>
    /// INTERNAL CLASS. Handles mail processing by sending out internal mail to other users,
    /// or by sending out external mail.
    /// </summary>
    public partial class CMail
    {
        #region Schema Methods

        /// <summary>
        /// Gets the schema for the external mail
        /// </summary>
        /// <returns></returns>
        private DataSet GetSchemaExternalMail()
        {
            // The diagnostics object shares moBaton. The EntryPoint call below is paired with the
            // Exitpoint call in finally, so the exit is recorded even when column creation throws.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet dsSchema = new DataSet();
            DataTable dtSchema = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.EntryPoint);
                CTools oTools = new CTools(ref moBaton);

                //Main
                dtSchema = new DataTable { TableName = "INPUT_MAIN" };
                // PROCESS_ID must be non-nullable because it becomes the table's primary key, and
                // a DataTable rejects nulls in key columns.
                oTools.AddInputDataColumn(ref dtSchema, "PROCESS_ID", DBManager.DataTypes.INTEGER,
                    bIsNullable: false);
                oTools.AddInputDataColumn(ref dtSchema, "MAIL_ID", DBManager.DataTypes.INTEGER);
                oTools.AddInputDataColumn(ref dtSchema, "LOGIN_NAME", DBManager.DataTypes.STRING);
                oTools.AddInputDataColumn(ref dtSchema, "EXT_MAIL_TYPE", DBManager.DataTypes.INTEGER);
                // A row added without SEND_RECEIVE gets the default 0 rather than DBNull.
                oTools.AddInputDataColumn(ref dtSchema, "SEND_RECEIVE", DBManager.DataTypes.INTEGER,
                    sDefaultValue: "0");
                oTools.AddInputDataColumn(ref dtSchema, "ACCESS_KEY", DBManager.DataTypes.STRING);
                oTools.AddInputDataColumn(ref dtSchema, "ACCESS_KEY_TYPE", DBManager.DataTypes.INTEGER);
                dsSchema.Tables.Add(dtSchema);

                // With PROCESS_ID as the key, the table holds one row per process. Adding a second
                // row with the same PROCESS_ID raises a ConstraintException.
                dsSchema.Tables["INPUT_MAIN"].PrimaryKey = new[] { dsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            catch (Exception oException)
            {
                // The exception is turned into a message rather than rethrown, so the returned
                // DataSet may lack columns or the key. Callers should inspect moBaton.Messages.
                moBaton.Messages.Add(oException.Message);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exitpoint);
                // Clearing the local does not affect the result, because the table is still held
                // by dsSchema.Tables.
                dtSchema = null;
                oDiagnostics = null;
            }

            // The DataSet is returned even after a caught failure, possibly empty or only partly
            // built.
            return dsSchema;
        }

        /// <summary>
        /// Gets the schema for the external mail test
        /// </summary>
        /// <returns></returns>
        private DataSet GetSchemaTestMail()
        {
            // Same build pattern as the external mail schema. In place of EXT_MAIL_TYPE and
            // SEND_RECEIVE, the input carries a sender address and password in FROM_EMAIL_ID and
            // FROM_EMAIL_PWD.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet dsSchema = new DataSet();
            DataTable dtSchema = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.EntryPoint);
                CTools oTools = new CTools(ref moBaton);

                //Main
                dtSchema = new DataTable { TableName = "INPUT_MAIN" };
                // Only PROCESS_ID is required here. Every other column accepts null.
                oTools.AddInputDataColumn(ref dtSchema, "PROCESS_ID", DBManager.DataTypes.INTEGER,
                    bIsNullable: false);
                oTools.AddInputDataColumn(ref dtSchema, "MAIL_ID", DBManager.DataTypes.INTEGER);
                oTools.AddInputDataColumn(ref dtSchema, "LOGIN_NAME", DBManager.DataTypes.STRING);
                oTools.AddInputDataColumn(ref dtSchema, "FROM_EMAIL_ID", DBManager.DataTypes.STRING);
                oTools.AddInputDataColumn(ref dtSchema, "FROM_EMAIL_PWD", DBManager.DataTypes.STRING);
                oTools.AddInputDataColumn(ref dtSchema, "ACCESS_KEY", DBManager.DataTypes.STRING);
                oTools.AddInputDataColumn(ref dtSchema, "ACCESS_KEY_TYPE", DBManager.DataTypes.INTEGER);
                dsSchema.Tables.Add(dtSchema);

                dsSchema.Tables["INPUT_MAIN"].PrimaryKey = new[] { dsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            catch (Exception oException)
            {
                moBaton.Messages.Add(oException.Message);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exitpoint);
                dtSchema = null;
                oDiagnostics = null;
            }

            return dsSchema;
        }

        /// <summary>
        /// Gets the schema for the sending of batch mail
        /// </summary>
        /// <returns></returns>
        private DataSet GetSchemaBatchMail()
        {
            // Batch input identifies the batch by BATCH_MAIL_ID instead of MAIL_ID, and carries
            // the subject and message text in the row itself.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet dsSchema = new DataSet();
            DataTable dtSchema = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.EntryPoint);
                CTools oTools = new CTools(ref moBaton);

                //Main
                dtSchema = new DataTable { TableName = "INPUT_MAIN" };
                oTools.AddInputDataColumn(ref dtSchema, "PROCESS_ID", DBManager.DataTypes.INTEGER,
                    bIsNullable: false);
                oTools.AddInputDataColumn(ref dtSchema, "BATCH_MAIL_ID", DBManager.DataTypes.INTEGER);
                oTools.AddInputDataColumn(ref dtSchema, "SUBJECT", DBManager.DataTypes.STRING);
                oTools.AddInputDataColumn(ref dtSchema, "MESSAGE", DBManager.DataTypes.STRING);
                oTools.AddInputDataColumn(ref dtSchema, "ACCESS_KEY", DBManager.DataTypes.STRING);
                oTools.AddInputDataColumn(ref dtSchema, "ACCESS_KEY_TYPE", DBManager.DataTypes.INTEGER);
                dsSchema.Tables.Add(dtSchema);

                // Keyed like the other input schemas, so one batch request row is allowed per
                // PROCESS_ID.
                dsSchema.Tables["INPUT_MAIN"].PrimaryKey = new[] { dsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            catch (Exception oException)
            {
                moBaton.Messages.Add(oException.Message);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exitpoint);
                dtSchema = null;
                oDiagnostics = null;
            }

            return dsSchema;
        }

        /// <summary>
        /// Gets the schema to delete mail
        /// </summary>
        /// <returns></returns>
        private DataSet GetSchemaDeleteMail()
        {
            // Delete input is the smallest schema: a process id and the mail to delete.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet dsSchema = new DataSet();
            DataTable dtSchema = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.EntryPoint);
                CTools oTools = new CTools(ref moBaton);

                //Main
                dtSchema = new DataTable { TableName = "INPUT_MAIN" };
                oTools.AddInputDataColumn(ref dtSchema, "PROCESS_ID", DBManager.DataTypes.INTEGER,
                    bIsNullable: false);
                // Unlike the send schemas, MAIL_ID is non-nullable here, so a row without a mail
                // id is rejected when it is added.
                oTools.AddInputDataColumn(ref dtSchema, "MAIL_ID", DBManager.DataTypes.INTEGER,
                    bIsNullable: false);
                dsSchema.Tables.Add(dtSchema);

                dsSchema.Tables["INPUT_MAIN"].PrimaryKey = new[] { dsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            catch (Exception oException)
            {
                moBaton.Messages.Add(oException.Message);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exitpoint);
                dtSchema = null;
                oDiagnostics = null;
            }

            return dsSchema;
        }

        /// <summary>
        /// Gets the schema to change folder of mail
        /// </summary>
        /// <returns></returns>
        private DataSet GetSchemaChangeMailFolder()
        {
            // Folder change input names one mail and its target folder.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet dsSchema = new DataSet();
            DataTable dtSchema = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.EntryPoint);
                CTools oTools = new CTools(ref moBaton);

                //Main
                dtSchema = new DataTable { TableName = "INPUT_MAIN" };
                oTools.AddInputDataColumn(ref dtSchema, "PROCESS_ID", DBManager.DataTypes.INTEGER,
                    bIsNullable: false);
                oTools.AddInputDataColumn(ref dtSchema, "MAIL_ID", DBManager.DataTypes.INTEGER,
                    bIsNullable: false);
                // All three columns are non-nullable, so a row needs a process, a mail and a
                // folder.
                oTools.AddInputDataColumn(ref dtSchema, "FOLDER_ID", DBManager.DataTypes.INTEGER,
                    bIsNullable: false);
                dsSchema.Tables.Add(dtSchema);

                dsSchema.Tables["INPUT_MAIN"].PrimaryKey = new[] { dsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            catch (Exception oException)
            {
                moBaton.Messages.Add(oException.Message);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exitpoint);
                dtSchema = null;
                oDiagnostics = null;
            }

            return dsSchema;
        }

        /// <summary>
        /// Retrieves schema for fetching mails from server to NPS Application
        /// </summary>
        /// <returns>DataSet</returns>
        public DataSet GetSchemaFetchMails()
        {
            // Fetch input identifies the mailbox owner by OBJECT_ID and OBJECT_TYPE rather than by
            // login name.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet dsSchema = new DataSet();
            DataTable dtSchema = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.EntryPoint);
                CTools oTools = new CTools(ref moBaton);

                //Main
                dtSchema = new DataTable { TableName = "INPUT_MAIN" };
                oTools.AddInputDataColumn(ref dtSchema, "PROCESS_ID", DBManager.DataTypes.INTEGER,
                    bIsNullable: false);
                oTools.AddInputDataColumn(ref dtSchema, "OBJECT_ID", DBManager.DataTypes.INTEGER,
                    bIsNullable: false);
                oTools.AddInputDataColumn(ref dtSchema, "OBJECT_TYPE", DBManager.DataTypes.INTEGER,
                    bIsNullable: false);
                // The date range, server UID and folder name are nullable, so a fetch request may
                // leave any of them out.
                oTools.AddInputDataColumn(ref dtSchema, "MAIL_FROM_DATE", DBManager.DataTypes.DATETIME);
                oTools.AddInputDataColumn(ref dtSchema, "MAIL_TO_DATE", DBManager.DataTypes.DATETIME);
                oTools.AddInputDataColumn(ref dtSchema, "MAIL_SERVER_UID", DBManager.DataTypes.STRING);
                oTools.AddInputDataColumn(ref dtSchema, "FOLDER_NAME", DBManager.DataTypes.STRING);
                dsSchema.Tables.Add(dtSchema);

                // Primary Key
                dsSchema.Tables["INPUT_MAIN"].PrimaryKey = new[] { dsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            catch (Exception oException)
            {
                moBaton.Messages.Add(oException.Message);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exitpoint);
                dtSchema = null;
                oDiagnostics = null;
            }

            return dsSchema;
        }

        /// <summary>
        /// Retrieves schema for delete mail from mail server
        /// </summary>
        /// <returns>DataSet</returns>
        public DataSet GetSchemaDeleteMailFromMailServer()
        {
            // Server-side delete input uses two tables: one owner row in INPUT_MAIN and the server
            // UIDs to delete in INPUT_MAIL_DETAILS.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet dsSchema = new DataSet();
            DataTable dtSchema = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.EntryPoint);
                CTools oTools = new CTools(ref moBaton);

                //Main
                dtSchema = new DataTable { TableName = "INPUT_MAIN" };
                oTools.AddInputDataColumn(ref dtSchema, "PROCESS_ID", DBManager.DataTypes.INTEGER,
                    bIsNullable: false);
                oTools.AddInputDataColumn(ref dtSchema, "OBJECT_ID", DBManager.DataTypes.INTEGER,
                    bIsNullable: false);
                oTools.AddInputDataColumn(ref dtSchema, "OBJECT_TYPE", DBManager.DataTypes.INTEGER,
                    bIsNullable: false);
                dsSchema.Tables.Add(dtSchema);

                // Mail Details Table
                dtSchema = new DataTable { TableName = "INPUT_MAIL_DETAILS" };
                // INPUT_MAIL_DETAILS has no primary key, so several UIDs can share one PROCESS_ID.
                // No DataRelation is defined, so the tables are linked only by matching PROCESS_ID
                // values.
                oTools.AddInputDataColumn(ref dtSchema, "PROCESS_ID", DBManager.DataTypes.INTEGER,
                    bIsNullable: false);
                oTools.AddInputDataColumn(ref dtSchema, "MAIL_SERVER_UID", DBManager.DataTypes.STRING,
                    bIsNullable: false);
                dsSchema.Tables.Add(dtSchema);

                // Primary Key
                dsSchema.Tables["INPUT_MAIN"].PrimaryKey = new[] { dsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            catch (Exception oException)
            {
                moBaton.Messages.Add(oException.Message);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exitpoint);
                dtSchema = null;
                oDiagnostics = null;
            }

            return dsSchema;
        }

        /// <summary>
        /// Gets the Mail schema, Recipient's Schema & Attachments Schema
        /// </summary>
        /// <returns>DataSet</returns>
        private DataSet GetMailSchema()
        {
            // Describes a mail as three tables tied together only by MAIL_ID values. None has a
            // primary key or a relation, and no column is marked non-nullable.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet dsSchema = new DataSet();
            DataTable dtSchema = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.EntryPoint);
                CTools oTools = new CTools(ref moBaton);

                //Main
                dtSchema = new DataTable { TableName = "MAIL_DETAILS" };
                // MAIL_ID sits next to MAIL_SERVER_UID, so a row can carry both an application id
                // and a mail server identifier.
                oTools.AddInputDataColumn(ref dtSchema, "MAIL_ID", DBManager.DataTypes.INTEGER);
                oTools.AddInputDataColumn(ref dtSchema, "MAIL_SERVER_UID", DBManager.DataTypes.STRING);
                oTools.AddInputDataColumn(ref dtSchema, "TO", DBManager.DataTypes.STRING);
                oTools.AddInputDataColumn(ref dtSchema, "CC", DBManager.DataTypes.STRING);
                oTools.AddInputDataColumn(ref dtSchema, "SENT_ON", DBManager.DataTypes.DATETIME);
                oTools.AddInputDataColumn(ref dtSchema, "SENDER_NAME", DBManager.DataTypes.STRING);
                oTools.AddInputDataColumn(ref dtSchema, "RECEIVED_TIME", DBManager.DataTypes.DATETIME);
                oTools.AddInputDataColumn(ref dtSchema, "SUBJECT", DBManager.DataTypes.STRING);
                oTools.AddInputDataColumn(ref dtSchema, "BODY", DBManager.DataTypes.STRING);
                oTools.AddInputDataColumn(ref dtSchema, "BODY_HTML", DBManager.DataTypes.STRING);
                oTools.AddInputDataColumn(ref dtSchema, "MAIL_FILE_PATH", DBManager.DataTypes.STRING);
                oTools.AddInputDataColumn(ref dtSchema, "INBOX_POSITION", DBManager.DataTypes.STRING);
                oTools.AddInputDataColumn(ref dtSchema, "SHORT_MESSAGE", DBManager.DataTypes.STRING);
                dsSchema.Tables.Add(dtSchema);

                //Recipients
                dtSchema = new DataTable { TableName = "RECIPIENTS" };
                // One RECIPIENTS row per address. Rows point back to their mail through MAIL_ID,
                // and MAIL_MODE is an integer per recipient.
                oTools.AddInputDataColumn(ref dtSchema, "MAIL_ID", DBManager.DataTypes.INTEGER);                
                oTools.AddInputDataColumn(ref dtSchema, "NAME", DBManager.DataTypes.STRING);
                oTools.AddInputDataColumn(ref dtSchema, "ADDRESS", DBManager.DataTypes.STRING);
                oTools.AddInputDataColumn(ref dtSchema, "MAIL_MODE", DBManager.DataTypes.INTEGER);
                dsSchema.Tables.Add(dtSchema);

                //Attachments
                dtSchema = new DataTable { TableName = "ATTACHMENTS" };
                // One ATTACHMENTS row per file, linked by MAIL_ID, with an integer POSITION and
                // the path of the stored file.
                oTools.AddInputDataColumn(ref dtSchema, "MAIL_ID", DBManager.DataTypes.INTEGER);
                oTools.AddInputDataColumn(ref dtSchema, "ATTACHMENT_ID", DBManager.DataTypes.INTEGER);                
                oTools.AddInputDataColumn(ref dtSchema, "DISPLAY_NAME", DBManager.DataTypes.STRING);
                oTools.AddInputDataColumn(ref dtSchema, "FILE_NAME", DBManager.DataTypes.STRING);
                oTools.AddInputDataColumn(ref dtSchema, "POSITION", DBManager.DataTypes.INTEGER);
                oTools.AddInputDataColumn(ref dtSchema, "ATTACHMENT_FILE_PATH", DBManager.DataTypes.STRING);
                dsSchema.Tables.Add(dtSchema);
            }
            catch (Exception oException)
            {
                moBaton.Messages.Add(oException.Message);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exitpoint);
                dtSchema = null;
                oDiagnostics = null;
            }

            return dsSchema;
        }

        #endregion Schema Methods

        #region Utility Methods

        /// <summary>
        /// Retrieves the next Identifier from the CONFIG_MAIL object
        /// </summary>
        /// <param name="eIdentifier"></param>
        /// <param name="iIdentifierCount"></param>
        /// <returns></returns>
        private int GetNextId(CEnumerator.Mail.Identifier eIdentifier,
            int iIdentifierCount = 1)
        {
            // Reserves one or more identifiers of the kind eIdentifier names. Unlike the schema
            // builders it has no catch, so every failure reaches the caller as an exception, with
            // the mutex still released in finally.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDatabase;
            DataTable dtData = null;

            List<string> asConstructorTokens = null;

            string sTableName = string.Empty;
            string sSQL = string.Empty;
            string sMailFieldName = string.Empty;

            // Stays -1 only until success. Any failure throws, so -1 is never returned.
            int iNextNumber = -1;
            int iCurrentID = -1;
            int iServerID = -1;

            // oLock is taken at the start of the try and released in finally. The counter read and
            // the id construction therefore run for one caller at a time on this lock.
            try
            {
                // Lock the thread
                oLock.WaitOne();

                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.EntryPoint);
                oDatabase = new CDBManager(ref moBaton);

                // Check for the Count and set to min if its less than Zero
                if (iIdentifierCount <= 0)
                {
                    // A count of 0 or -3 becomes 1, so at least one identifier is always
                    // requested.
                    iIdentifierCount = 1;
                }

                sTableName = "CONFIG_MAIL";

                // Maps the enum to the CONFIG_MAIL counter column. The three listed members select
                // NEXT_MAIL_ID, NEXT_EXT_MAIL_LOG_ID or NEXT_FETCH_MAIL_LOG_ID.
                switch (eIdentifier)
                {
                    case CEnumerator.Mail.Identifier.MAIL_ID:
                        sMailFieldName = "NEXT_MAIL_ID";
                        break;

                    case CEnumerator.Mail.Identifier.EXT_MAIL_LOG_ID:
                        sMailFieldName = "NEXT_EXT_MAIL_LOG_ID";
                        break;

                    case CEnumerator.Mail.Identifier.FETCH_MAIL_LOG_ID:
                        sMailFieldName = "NEXT_FETCH_MAIL_LOG_ID";
                        break;
                }
                // Get the value of the Mail_ID field from the serial object
                asConstructorTokens = new List<string>();
                asConstructorTokens.Add(sTableName);
                asConstructorTokens.Add(sMailFieldName);
                // Token order matters: the SQL template receives the table, the counter column and
                // the count, in that order.
                asConstructorTokens.Add(iIdentifierCount.ToString());

                // The query text comes from CSQLManager under QueryNames.SQLGETMAILID, built from
                // the three tokens above.
                sSQL = CSQLManager.GetSQL(Modules.BIZLOGIC,
                    (int)QueryNames.SQLGETMAILID,
                    asConstructorTokens);

                dtData = new DataTable();

                // A non-success return code raises ERRFAILMAILID. A successful query that yields
                // no row raises ERRMAILIDNOTFOUND.
                if (oDatabase.SQLOutOfTrans(sSQL, ref dtData) != ReturnCode.Success)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Modules.BIZLOGIC,
                        CMailMessages.ERRFAILMAILID));
                }
                else if (dtData == null || dtData.Rows.Count <= 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Modules.BIZLOGIC,
                        CMailMessages.ERRMAILIDNOTFOUND));
                }
                else
                {
                    // Reads the first column of the first row, and a non-numeric value leaves 0.
                    // The count is then subtracted, so the returned value is treated as already
                    // advanced past the block. For example, 105 with a count of 5 gives 100, the
                    // first id of the block.
                    int.TryParse(dtData.Rows[0][0].ToString(), out iCurrentID);

                    // reduce the id by the count which was assigned previously
                    iCurrentID -= iIdentifierCount;

                    // Get the ServerId
                    if (oDatabase.GetFieldValue("SYS_CONFIG", "NATIVE_SERVER_ID", ref iServerID) == ReturnCode.Failure
                        || iServerID <= 0)
                    {
                        // Thrown when SYS_CONFIG.NATIVE_SERVER_ID cannot be read or is zero or
                        // negative. A positive server id is required because it supplies the
                        // leading digits of the identifier.
                        throw new NucleusException(CMsgManager.GetMessage(Modules.BIZLOGIC,
                                                   CMailMessages.ERRUNABLETOFINDSERVERID));
                    }

                    // Append the Server and number to create the Maild ID
                    int.TryParse(iServerID + 0.ToString() + iCurrentID, out iNextNumber);

                    // The preceding line joins text: server 3 and counter 100 give "3" + "0" +
                    // "100", which parses to 30100. Server 25 with counter 123456789 gives
                    // 250123456789, which overflows int. A negative counter such as -1 gives
                    // "30-1". In both cases TryParse fails and leaves 0, which this check rejects.
                    if (iNextNumber < 1)
                    {
                        throw new NucleusException(CMsgManager.GetMessage(Modules.BIZLOGIC,
                                                  CMailMessages.ERRNOMAILIDTOASSIGN));
                    }
                }
            }

            finally
            {
                // Unlock the thread
                oLock.ReleaseMutex();
                // The mutex is released before the exit diagnosis, on both the success and the
                // exception path.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exitpoint);
                dtData = null;
                oDiagnostics = null;
                oDatabase = null;
                asConstructorTokens = null;
            }

            // Reached only when no exception was thrown, so the value is at least 1 here.
            return iNextNumber;
        }

        /// <summary>
        /// Returns the mail_folder ID
        /// </summary>
        /// <param name="sToLoginName"></param>
        /// <param name="sFromLoginName"></param>
        /// <returns></returns>
        private int GetMailFolder(string sToLoginName, string sFromLoginName)
        {
            // Looks up the folder that mail between two logins should land in, and falls back to
            // INBOX when the lookup finds nothing usable.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet dsData = null;

            List<string> asConstructorTokens = null;

            string sSQL = string.Empty;
            int iFolderID = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.EntryPoint);

                // Validate Args
                if (sToLoginName.Length == 0 || sFromLoginName.Length == 0)
                {
                    // An empty recipient or sender login name stops the lookup with
                    // ERRLOGINNAMESINVALID before any query runs.
                    throw new NucleusException(CMsgManager.GetMessage(Modules.BIZLOGIC,
                     CMailMessages.ERRLOGINNAMESINVALID));
                }

                // Get the SQL
                asConstructorTokens = new List<string>(); ;
                // Recipient first, then sender. This order must match the token positions in the
                // SQLGETMAILFOLDERINFO template.
                asConstructorTokens.Add(sToLoginName);
                asConstructorTokens.Add(sFromLoginName);
                sSQL = CSQLManager.GetSQL(Modules.BIZLOGIC,
                    (int)QueryNames.SQLGETMAILFOLDERINFO,
                    asConstructorTokens);

                // Filter the query to get only one field
                sSQL = CSQLManager.FilterFields(sSQL, "FOLDER_ID");

                // A fresh CDBManager is created for this single query. Only the first row of the
                // first table is consulted.
                dsData = (new CDBManager(ref moBaton)).GetData(sSQL, false);

                // Check for data availability
                if (dsData != null && dsData.Tables.Count > 0 && dsData.Tables[0].Rows.Count > 0)
                {
                    // Get the folder ID
                    if (!int.TryParse(dsData.Tables[0].Rows[0]["FOLDER_ID"].ToString(), out iFolderID)
                        || iFolderID <= 0)
                    {
                        // A FOLDER_ID that is non-numeric, zero or negative is replaced by INBOX.
                        iFolderID = (int)CEnumerator.Mail.Folder.INBOX;
                    }
                }
                else
                {
                    // No DataSet, no table or no row also means INBOX.
                    iFolderID = (int)CEnumerator.Mail.Folder.INBOX;
                }
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exitpoint);
                dsData = null;
                oDiagnostics = null;
                asConstructorTokens = null;
            }

            // Query and argument errors are not caught, so they propagate to the caller instead of
            // producing a folder id.
            return iFolderID;
        }

        /// <summary>
        /// Checks whether internal and external mail are required for the operation
        /// </summary>
        /// <param name="iOperation"></param>
        /// <param name="iNeedInternalMail"></param>
        /// <param name="iNeedExternalMail"></param>
        /// <param name="iMailSettings"></param>
        /// <param name="sLoginName"></param>
        /// <returns></returns>
        public ReturnCode IsMailRequired(int iOperation,
            ref int iNeedInternalMail,
            ref int iNeedExternalMail,
            int iMailSettings,
            string sLoginName = "")
        {
            // Casts the raw integers to enums without a range check, because C# accepts
            // out-of-range values in an enum cast. The ref arguments are passed straight through,
            // so whatever the overload writes reaches this method's caller.
            return IsMailRequired((Mail.MailOperationList)iOperation,
                ref iNeedInternalMail,
                ref iNeedExternalMail,
                (CEnumerator.Mail.MailSettings)iMailSettings,
                sLoginName);

        }

        #endregion Utility Methods
    }
}
