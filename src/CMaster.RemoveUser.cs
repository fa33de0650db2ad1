/*
 * Two CMaster operations share the request context in moBaton, which carries the message list, the
 * acting user's login, name and ID, and the client time zone. The first builds a password-reset
 * notice, queues it for the user's login, then pushes the queued mail out through an external mail
 * channel after several checks. The second removes a user inside one database transaction. It
 * disables the user, then either runs a batch of permanent-delete statements or sets an IS_DELETED
 * flag, logs the removal, commits, and clears the user's personal folder cache. On any failure
 * after the transaction starts, the transaction is aborted, either directly or by the finally
 * block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.DirectoryServices;

using Wrench_Utilities;
using Wrench_Shared;
using Wrench_DataContract;
using Wrench_DataContract.Master;
using Wrench_SQLBank;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CMaster
    {
        /// <summary>
        /// Returns Success only when both the queue step and the external send-out succeed. A
        /// failed queue returns DefaultError, and every other early exit returns Failure with a
        /// message in moBaton.Messages. A failed second send also returns DefaultError.
        /// </summary>
        private CEnumerator.ReturnCode SendMailToUserOnPasswordReset(string sLoginName, string sUserName, string sUserEmailID, string sPassword)
        {
            // Starts as Failure, so each early return below without an explicit assignment reports
            // Failure.
            CEnumerator.ReturnCode processReturnCode = CEnumerator.ReturnCode.Failure;
            CDiagnostics poDBDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager poDBManager = new CDBManager(ref moBaton);
            CTools poTools = new CTools(ref moBaton);
            CMail poMail = new CMail(ref moBaton);
            CCryptography poCrypt = new CCryptography(ref moBaton);
            DataSet poDs = new DataSet();
            DataSet poIsDs = new DataSet();
            DataRow poDr = null;
            List<string> psMessageArgs = new List<string>();
            List<string> psArguments = new List<string>();
            string psNumberStyle = string.Empty;
            int piNumberStyle = -1;
            int piMailParameterSubType = -1;
            int piMailIndicator = -1;
            string psMailSubject = string.Empty;
            string psMailBody = string.Empty;
            string psDefaultPassword = string.Empty;

            try
            {
                poDBDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                // sPassword arrives encrypted. Only a non-empty value is decrypted, and an empty
                // one selects the mail body without a password.
                if (sPassword.Length > 0)
                    psDefaultPassword = poCrypt.DecryptString(sPassword);
                else
                    psDefaultPassword = string.Empty;

                // Message 59 is the subject for both body variants.
                psMailSubject = (string)CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Master, 59);

                // These values are passed to the body message by position, so their order must not
                // change. The password, when present, is appended last as the seventh value.
                psArguments = new List<string>();
                psArguments.Add(sLoginName);
                psArguments.Add(sUserName);
                psArguments.Add(moBaton.msLoginName);
                psArguments.Add(moBaton.sUserName);
                psArguments.Add(poTools.GetDate(CEnumerator.TimeAccuracy.Second, false, CEnumerator.Utilities.CustomDateFormat.DBDateTime));
                // This is the standard-time name of the server's local zone, not the client zone
                // held in moBaton.
                psArguments.Add(TimeZone.CurrentTimeZone.StandardName.ToString());

                // Message 61 carries the decrypted password. Message 60 is used when no password
                // was supplied and gets only the first six values.
                if (sPassword.Length > 0)
                {
                    psArguments.Add(psDefaultPassword);
                    psMailBody = (string)CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Master, 61, psArguments);
                }
                else
                {
                    psMailBody = (string)CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Master, 60, psArguments);
                }
                poDs = new DataSet();
                // Step one queues the mail. GetInputSchema fills poDs with the tables the Queue
                // operation expects, and one INPUT_MAIN row plus one recipient row are added to
                // them.
                if (poMail.GetInputSchema(CEnumerator.Mail.Operations.Queue, ref poDs) == CEnumerator.ReturnCode.Success)
                {
                    poDr = null;
                    // OBJECT_ID 0 ties the mail to no specific object, and the operation ID marks
                    // it as a password reset.
                    poDr = poDs.Tables["INPUT_MAIN"].NewRow();
                    poDr["PROCESS_ID"] = (int)CEnumerator.MessageProcess.Default;
                    poDr["SUBJECT"] = psMailSubject;
                    poDr["MESSAGE"] = psMailBody;
                    poDr["OBJECT_ID"] = 0;
                    poDr["OBJECT_TYPE"] = (int)CEnumerator.Objects.Master;
                    poDr["PRIORITY"] = (int)CEnumerator.MailPriorityType.Urgent;
                    poDr["OPERATION_ID"] = (int)CEnumerator.Masters.Operations.MasterPWDReset;
                    poDr["EXT_MAIL_TYPE"] = (int)CEnumerator.ExternalMailType.All;
                    poDs.Tables["INPUT_MAIN"].Rows.Add(poDr);

                    // The single recipient is the affected user, addressed by login name in the TO
                    // field.
                    poDr = poDs.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                    poDr["PROCESS_ID"] = (int)CEnumerator.MessageProcess.Default;
                    poDr["LOGIN_NAME"] = sLoginName;
                    poDr["MAIL_MODE"] = (int)CEnumerator.Mail.RecipientMode.TO;
                    poDs.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(poDr);

                    // The final true argument is passed through to MailOperations unchanged. A
                    // queue failure is reported with message 212 and DefaultError rather than
                    // plain Failure.
                    if (poMail.MailOperations(CEnumerator.Mail.Operations.Queue, ref poDs, true) == CEnumerator.ReturnCode.Failure)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Master, 212));
                        processReturnCode = CEnumerator.ReturnCode.DefaultError;
                        return processReturnCode;
                    }
                }
                // The queue call is expected to add a MAIL_ID column to INPUT_MAIN. Without that
                // column the external send is skipped and the method returns Failure with no
                // message.
                if (poDs.Tables["INPUT_MAIN"].Columns.Contains("MAIL_ID"))
                {
                    // If MAIL_ID is empty or not numeric, TryParse sets piMailIndicator to 0, and
                    // that 0 is then sent as the mail ID in step two.
                    int.TryParse(poDs.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString(), out piMailIndicator);

                    // IsMailRequired fills piNumberStyle and piMailParameterSubType through ref.
                    // Only the subtype is read afterwards, because piNumberStyle is not used
                    // again.
                    if (poMail.IsMailRequired((int)CEnumerator.Masters.Operations.MasterPWDReset, ref piNumberStyle, ref piMailParameterSubType, (int)CEnumerator.MailParameterSubType.Enterprise, sLoginName) != CEnumerator.ReturnCode.Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Master, 408));
                        return processReturnCode;
                    }

                    // The external send goes ahead only when the configured subtype is the
                    // Sellatro channel. Any other subtype stops here with message 208.
                    if (piMailParameterSubType != (int)CEnumerator.Mail.ExtMailType.Sellatro)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Master, 208));
                        return processReturnCode;
                    }

                    poIsDs = new DataSet();
                    // The lookup is keyed on moBaton.iUserId, the acting user, not on the user
                    // whose password was reset. The EXT_MAIL_ID it returns lands in psNumberStyle.
                    CSQLManager.MakeParm(ref poIsDs, "USER_ID", CEnumerator.DBManager.DataTypes.Integer, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    if (poDBManager.GetFieldValue("USER_MSTR", "EXT_MAIL_ID", ref psNumberStyle, poIsDs) != CEnumerator.ReturnCode.Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Master, 409));
                        return processReturnCode;
                    }
                    // The read can succeed and still return an empty value, so emptiness gets its
                    // own message, 209.
                    if (psNumberStyle == null || psNumberStyle.Length < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Master, 209));
                        return processReturnCode;
                    }

                    // Only presence is checked here. An empty email ID stops the send with message
                    // 210.
                    if (sUserEmailID == null || sUserEmailID.Length < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Master, 210));
                        return processReturnCode;
                    }

                    poDs = new DataSet();
                    // Step two reuses the queued MAIL_ID and asks the engine to send it out over
                    // the Sellatro channel. If this schema call fails, the result stays Failure.
                    if (poMail.GetInputSchema(CEnumerator.Mail.Operations.SendReceive, ref poDs) == CEnumerator.ReturnCode.Success)
                    {
                        poDr = null;
                        poDr = poDs.Tables["INPUT_MAIN"].NewRow();
                        poDr["PROCESS_ID"] = (int)CEnumerator.MessageProcess.Default;
                        poDr["MAIL_ID"] = piMailIndicator;
                        poDr["EXT_MAIL_TYPE"] = (int)CEnumerator.ExternalMailType.Sellatro;
                        poDr["SEND_RECEIVE"] = (int)CEnumerator.MailEngineOptions.MailOut;
                        poDs.Tables["INPUT_MAIN"].Rows.Add(poDr);

                        // Only this call decides between Success and DefaultError once all the
                        // checks above have passed.
                        if (poMail.MailOperations(CEnumerator.Mail.Operations.SendReceive, ref poDs, true) == CEnumerator.ReturnCode.Failure)
                        {
                            processReturnCode = CEnumerator.ReturnCode.DefaultError;
                        }
                        else
                        {
                            processReturnCode = CEnumerator.ReturnCode.Success;
                        }
                    }
                }
            }
            catch (Exception poEx)
            {
                // Message 1 receives the exception text, and processReturnCode keeps whatever
                // value it had when the exception was thrown.
                psMessageArgs.Add(poEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Master, 1, psMessageArgs));
            }
            finally
            {
                // Runs on every path, including the early returns, so every Enter is paired with
                // an Exit.
                poDBDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                poDBDiagnostics = null;
                poDBManager = null;
                poTools = null;
                poMail = null;
                poCrypt = null;
                poDs = null;
                poIsDs = null;
                poDr = null;
                psMessageArgs = null;
                psArguments = null;
            }
            return processReturnCode;
        }

        /// <summary>
        /// Delete user Mstr
        /// </summary>
        /// <param name="oUser"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode RemoveUser(User oUser)
        {
            // Starts as Failure and later holds the ExecuteSQL result, then the LogOperation
            // result. The final return passes it back unchanged.
            CEnumerator.ReturnCode piProcessStatus = CEnumerator.ReturnCode.Failure;
            // Success here means a transaction is open. Each path that commits or rolls back
            // resets it to Default so the finally block does not abort a second time, and any path
            // that leaves it at Success is aborted in finally.
            CEnumerator.ReturnCode transactionMode = CEnumerator.ReturnCode.Default;
            CDiagnostics poDBDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager poDBManager = new CDBManager(ref moBaton);
            CTools poTools = new CTools(ref moBaton);
            DisableUser poDisableUserOjbect = new DisableUser();
            DataSet oIsDs = new DataSet();
            DataSet oOsDs = null;
            List<string> psArguments = null;
            List<string> psArgumentsSsDefinitionManagerSql = null;
            List<string> psArgumentsLocalCRA = new List<string>();
            List<string> psArgumentsLoginName = new List<string>();
            int piUserId = -1;
            int piMessageIndex = -1;
            string psLoginName = string.Empty; //Loginname

            try
            {
                poDBDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                #region Validation Block

                // Only an explicit Failure stops the removal, and any other validation result lets
                // it continue.
                if (ValidateRemoveUser(oUser) == CEnumerator.ReturnCode.Failure)
                {
                    return piProcessStatus;
                }

                #endregion Validation Block

                // Value is read without a HasValue test, so this relies on the validation having
                // rejected a missing USER_ID.
                piUserId = oUser.userInfo.USER_ID.Value;
                //Start transaction
                transactionMode = poDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Start);

                // A failed start returns before transactionMode can signal an open transaction, so
                // nothing is rolled back.
                if (transactionMode == CEnumerator.ReturnCode.Failure)
                    return CEnumerator.ReturnCode.Failure;
                //Disable user
                poDisableUserOjbect = new DisableUser();

                poDisableUserOjbect.PROCESS_ID = oUser.PROCESS_ID;
                // The user is always disabled first, with personal data cleared, inside the same
                // transaction as the delete, so a later failure rolls the disable back too.
                poDisableUserOjbect.CLEAR_PERSONAL_DATA = true;
                poDisableUserOjbect.USER_ID = piUserId;

                if (DisableUser(poDisableUserOjbect) != CEnumerator.ReturnCode.Success)
                {
                    // The disable's message 55 is swapped, at the same list position, for message
                    // 56 with Information severity. Any other disable failure is returned with its
                    // messages unchanged, and the finally block aborts the transaction.
                    if (moBaton.Messages.Contains(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Master, 55).Text))
                    {
                        piMessageIndex = moBaton.Messages.IndexOf(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Master, 55).Text);
                        moBaton.Messages.RemoveAt(piMessageIndex);
                        moBaton.Messages.Insert(piMessageIndex, CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Master, 56), "", CEnumerator.Objects.None, -1, "", Wrench_Shared.CEnumerator.ErrorType.Information);
                    }
                    return CEnumerator.ReturnCode.Failure;
                }

                oOsDs = null;

                // One branch deletes the user's rows outright, and the other only flags the user
                // as deleted. Either branch leaves the statements in psArgumentsLocalCRA for one
                // ExecuteSQL call.
                if (CanRemoveUserPermanently(piUserId))
                {
                    psArguments = new List<string>();
                    psArguments.Add(oUser.userInfo.USER_ID.Value.ToString());

                    // Query 114 fetches the user's names. USER_NAME and LOGIN_NAME are read for
                    // the log text as "USER_NAME(LOGIN_NAME)" before the rows are deleted.
                    oOsDs = poDBManager.GetData(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Master, 114, psArguments));

                    // A missing user row returns Failure with message 406, and the finally block
                    // rolls back the disable.
                    if (oOsDs == null || oOsDs.Tables.Count == 0 || oOsDs.Tables[0].Rows.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Master, 406));
                        piProcessStatus = CEnumerator.ReturnCode.Failure;
                        return piProcessStatus;
                    }

                    //Log the details once the delete is completed.
                    psLoginName = oOsDs.Tables[0].Rows[0]["USER_NAME"].ToString() + "(" + oOsDs.Tables[0].Rows[0]["LOGIN_NAME"].ToString() + ")";

                    psArgumentsLocalCRA = new List<string>();
                    psArgumentsSsDefinitionManagerSql = new List<string>();
                    psArgumentsSsDefinitionManagerSql.Add(piUserId.ToString());
                    // Single quotes are doubled for use inside SQL string literals. For example,
                    // O'Neil becomes O''Neil before it is put into statements 2008 to 2014, 2138
                    // and 2144.
                    psArgumentsLoginName.Add(oOsDs.Tables[0].Rows[0]["LOGIN_NAME"].ToString().Replace("'", "''"));

                    // The 13 statements run in the order added. Some are keyed by user ID and
                    // others by the escaped login name.
                    psArgumentsLocalCRA.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master, 2006, psArgumentsSsDefinitionManagerSql));
                    psArgumentsLocalCRA.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master, 2007, psArgumentsSsDefinitionManagerSql));
                    psArgumentsLocalCRA.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Master, 2008, psArgumentsLoginName));
                    psArgumentsLocalCRA.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Master, 2009, psArgumentsLoginName));
                    psArgumentsLocalCRA.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Master, 2010, psArgumentsLoginName));
                    psArgumentsLocalCRA.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Master, 2011, psArgumentsLoginName));
                    psArgumentsLocalCRA.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Master, 2012, psArgumentsLoginName));
                    psArgumentsLocalCRA.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Master, 2013, psArgumentsLoginName));
                    psArgumentsLocalCRA.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Master, 2014, psArgumentsLoginName));
                    psArgumentsLocalCRA.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Master, 2138, psArgumentsLoginName));
                    psArgumentsLocalCRA.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Master, 2144, psArgumentsLoginName));
                    psArgumentsLocalCRA.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Master, 2141, psArgumentsSsDefinitionManagerSql));
                    psArgumentsLocalCRA.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Master, 2015, psArgumentsSsDefinitionManagerSql));
                }
                else
                {
                    // In the soft-delete branch, psLoginName stays empty, so the log text reads
                    // "User  Removed" with no name.
                    oIsDs = new DataSet();
                    //Make field to set
                    CSQLManager.MakeParm(ref oIsDs, "IS_DELETED", CEnumerator.DBManager.DataTypes.Integer, "1", CEnumerator.DBManager.DBOperators.EqualTo);

                    psArguments = new List<string>();
                    // The SET clause is built from the IS_DELETED=1 parameter using the client
                    // time zone. Statement 1014 then applies it to the user ID.
                    psArguments.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oIsDs));
                    psArguments.Add(piUserId.ToString());

                    psArgumentsLocalCRA.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Master, 1014, psArguments));
                }

                //Execute CRA
                if (psArgumentsLocalCRA.Count > 0)
                    piProcessStatus = poDBManager.ExecuteSQL(psArgumentsLocalCRA);

                // ExecuteSQL's result decides between commit and rollback.
                if (piProcessStatus == CEnumerator.ReturnCode.Success)
                {
                    // The log entry is written before the commit. If it fails, the method returns
                    // that code while the transaction is still open, and the finally block rolls
                    // back the whole removal.
                    piProcessStatus = LogOperation(CEnumerator.Masters.Operations.RemoveUser, 88, piUserId, "User " + psLoginName + " Removed");
                    if (piProcessStatus != CEnumerator.ReturnCode.Success)
                        return piProcessStatus;

                    if (transactionMode == CEnumerator.ReturnCode.Success)
                    {
                        // This is reset before the commit call, so a failed commit is logged and
                        // returned without a second abort in the finally block.
                        transactionMode = CEnumerator.ReturnCode.Default;
                        //Commit transaction
                        if (poDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.Success)
                        {
                            poTools.TransactionErrorLogger("Method Name : RemoveUser" + "\t" + " Transaction Commit Failed", null);
                            return CEnumerator.ReturnCode.Failure;
                        }
                    }
                    // The cache is cleared only after a successful commit. Any exception here is
                    // ignored, so cache trouble cannot turn a committed removal into a failure.
                    try
                    {
                        //Clear Personal folder Structure cache
                        CPersonalFolder poPersonalFolder = new CPersonalFolder(ref moBaton);
                        poPersonalFolder.ClearPersonalFolderStructureUserCache(new List<int>() { piUserId });
                    }
                    catch
                    {
                    }
                    return piProcessStatus;
                }
                else
                {
                    // When ExecuteSQL did not succeed, the transaction is rolled back and
                    // piProcessStatus keeps the ExecuteSQL result for the final return.
                    if (transactionMode == CEnumerator.ReturnCode.Success)
                    {
                        transactionMode = CEnumerator.ReturnCode.Default;
                        //Rollback transaction
                        if (poDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Abort) != CEnumerator.ReturnCode.Success)
                        {
                            poTools.TransactionErrorLogger("Method Name : RemoveUser" + "\t" + " Transaction Rollback Failed", null);
                            return CEnumerator.ReturnCode.Failure;
                        }
                    }
                }
            }
            catch (Exception poEx)
            {
                psArguments = new List<string>();
                psArguments.Add(poEx.Message);
                // The exception text goes into message 1, and the finally block then aborts any
                // transaction still open.
                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Master, 1, psArguments));
            }
            finally
            {
                // This abort catches every exit that left a transaction open, including early
                // returns and exceptions. A failed rollback here is only logged and does not
                // change the return value.
                if (transactionMode == CEnumerator.ReturnCode.Success && poDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Abort) != CEnumerator.ReturnCode.Success)
                {
                    poTools.TransactionErrorLogger("Method Name : RemoveUser" + "\t" + " Transaction Rollback Failed", null);
                }
                poDBDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                poDBDiagnostics = null;
                poDBManager = null;
                poTools = null;
                psArguments = null;
                oIsDs = null;
                psArgumentsSsDefinitionManagerSql = null;
                psArgumentsLocalCRA = null;
                psArgumentsLoginName = null;
            }
            // Reached after a rollback or an exception, and returns the last status assigned.
            return piProcessStatus;
        }
    }
}
