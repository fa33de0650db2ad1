/*
 * Builds the mail input dataset for access-control notifications: password activation, forgotten
 * password, password reset, forgotten user ID and user unlock. The mail list is validated first,
 * then GetInputSchema loads the Notify tables into the caller's dataset and GetDefaultMail
 * supplies the subject and body for the INPUT_MAIN row. Internal recipients are user IDs that a
 * SQL lookup turns into login names, while external recipients are taken as given addresses; both
 * are grouped into To, Cc and Bcc rows. Failures are queued on moBaton.Messages, and the
 * diagnostics Start and End calls bracket the whole run.
 */
using Microsoft.Exchange.WebServices.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Mail;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.AccessControl;
using static Wrench_Shared.CEnumerator.Mail;

namespace PelvaNix
{
    
    /// <summary>
    /// To handle Mailing Process (Sending/downloading , internal/External
    /// </summary>
    public partial class CMail
    {
        #region Notify
        /// <summary>
        /// Notify - Access Control
        /// </summary>
        /// <param name="oMailList"></param>
        /// <param name="oDsMailSchema"></param>
        /// <returns></returns>
        private ReturnCode NotifyAccessControl(MailList oMailList, ref DataSet oDsMailSchema)
        {
            // Created before the try so the finally block can record the End trigger on every
            // exit, including the early returns inside the try.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager = null;
            List<string> saErrorList = new List<string>();
            List<string> saInputParameters = new List<string>();
            // Starts as Fail and is set to Success only on the last line of the try, so every
            // early return and every caught exception reports Fail.
            ReturnCode liReturnCode = ReturnCode.Fail;
            int liOperationID = -1;
            string lsMessageSubject = string.Empty;
            string lsMessageBody = string.Empty;
            int liProcessID = 1;
            // Written into INPUT_MAIN as the mail priority; nothing in this method changes it from
            // 0.
            int liMailPriority = 0;
            DataRow oDataRow = null;
            DataRow oDataRowInner = null;
            string lsLoginName = string.Empty;
            DataSet oDsLoginName = null;
            string[] laLOGIN_NAME = new string[2];     
            MailSubOperations eMailSubOperation;
            List<int> listInt;
            List<string> listString;
            try
            {
                //Wrench Diagnostics - Start
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oCDBManager = new CDBManager(ref moBaton);
                CUtility oCommonFunctions = new CUtility(ref moBaton);
                CTools oTools = new CTools(ref moBaton);
                DataSet oDs = new DataSet();
                List<int> oList = new List<int>();
                // A header and at least one object ID are required, because OBJECT_ID[0] is read
                // later, and sub-operation IDs below 1 are rejected. Any failure queues message 2
                // of the MAIL module and returns Fail.
                if (oMailList == null || oMailList.mailHeader == null || oMailList.mailHeader.OBJECT_ID == null
                    || oMailList.mailHeader.OBJECT_ID.Count == 0 || oMailList.mailHeader.SUB_OPERATION_ID < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MAIL, 2, null),
                                                              string.Empty,
                                                              -1,
                                                              -1,
                                                              string.Empty,
                                                              1);
                    return liReturnCode;
                }

                // Only content type 1 needs at least one recipient, internal or external. Other
                // content types skip this check, and the switch below builds nothing for them
                // either.
                if (oMailList.mailHeader.CONTENT_TYPE == 1) //Internal
                {
                    if ((oMailList.mailInternalUsers == null || oMailList.mailInternalUsers.Count == 0) && //No Recipeints
                        (oMailList.mailExternalUsers == null || oMailList.mailExternalUsers.Count == 0))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MAIL, 2, null),
                                                                  string.Empty,
                                                                  -1,
                                                                  -1,
                                                                  string.Empty,
                                                                  1);
                        return liReturnCode;
                    }
                }

                // PROCESS_ID is nullable; if it holds no value, .Value throws, the catch block
                // handles it, and the method returns Fail.
                liProcessID = oMailList.PROCESS_ID.Value;
                liOperationID = oMailList.mailHeader.OPERATION_ID;
                // The cast is not range-checked, so an ID with no matching enum member reaches the
                // switch and matches no case.
                eMailSubOperation = (MailSubOperations)oMailList.mailHeader.SUB_OPERATION_ID;

                // Only the five sub-operations below add rows. Any other value leaves the dataset
                // untouched and still ends with Success.
                switch (eMailSubOperation) //Sub Operation
                {
                    case MailSubOperations.PasswordActivate:
                    case MailSubOperations.PasswordForgot:
                    case MailSubOperations.PasswordReset:
                    case MailSubOperations.UserIDForgot:
                    case MailSubOperations.UserUnlock:
                        if (oMailList.mailHeader.CONTENT_TYPE == 1)//Internal
                        {
                            // This must run before any NewRow call, because the INPUT_MAIN and
                            // recipient tables used below come from the schema that it loads into
                            // oDsMailSchema.
                            GetInputSchema(CEnumerator.Mail.Operations.Notify, ref oDsMailSchema);
                            //Get the Defaults
                            if (GetDefaultMail(oMailList.mailHeader, ref lsMessageSubject, ref lsMessageBody) == ReturnCode.Fail)
                            {
                                return liReturnCode;
                            }
                            //Input Main
                            oDataRow = oDsMailSchema.Tables["INPUT_MAIN"].NewRow();
                            oDataRow["PROCESS_ID"] = liProcessID;
                            oDataRow["SUBJECT"] = lsMessageSubject;
                            oDataRow["MESSAGE"] = lsMessageBody;
                            oDataRow["OPERATION_ID"] = liOperationID;
                            oDataRow["SUB_OPERATION_ID"] = (int)eMailSubOperation;
                            oDataRow["PRIORITY"] = liMailPriority;
                            // Only the first object ID is stored, even when the header carries
                            // several.
                            oDataRow["OBJECT_ID"] = oMailList.mailHeader.OBJECT_ID[0];
                            oDataRow["OBJECT_TYPE"] = 24;
                            oDataRow["EXT_MAIL_TYPE"] = oMailList.mailHeader.EXT_MAIL_TYPE;
                            oDsMailSchema.Tables["INPUT_MAIN"].Rows.Add(oDataRow);

                            // Each mail mode gets its own lookup, so a user listed under both To
                            // and Cc is queried twice and gets one row per mode.
                            if (oMailList.mailInternalUsers != null && oMailList.mailInternalUsers.Count > 0)
                            {
                                //Internal - To
                                listInt = new List<int>();
                                // Distinct drops repeated IDs within one mode; for example, To
                                // entries for users 5, 5 and 7 give the list [5, 7].
                                listInt = oMailList.mailInternalUsers.Where((x) => x.MAIL_MODE == (int)MailModes.To).Select(x => x.USER_ID).Distinct().ToList();
                                if (listInt.Count > 0)
                                {
                                    oDsLoginName = new DataSet();
                                    saInputParameters = new List<string>();
                                    // The IDs are joined into one comma-separated parameter, so
                                    // [5, 7] becomes "5,7" for SQL 243 of the USER module.
                                    saInputParameters.Add(String.Join(",", listInt.Select(i => i.ToString()).ToList().ToArray()));
                                    oDsLoginName = oCDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.USER, 243, saInputParameters), false);
                                    // A null or table-less result adds no rows and raises no
                                    // message, so those recipients are dropped silently.
                                    if (oDsLoginName != null && oDsLoginName.Tables.Count > 0)
                                    {
                                        // One recipient row is added per returned login row, not
                                        // per requested ID, so an ID with no match simply yields
                                        // no row.
                                        for (Int32 i = 0; i < oDsLoginName.Tables[0].Rows.Count; i++)
                                        {
                                            oDataRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                            oDataRow["PROCESS_ID"] = liProcessID;
                                            oDataRow["LOGIN_NAME"] = oDsLoginName.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                            oDataRow["MAIL_MODE"] = (int)MailModes.To;
                                            oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oDataRow);
                                        }
                                    }
                                }

                                //Internal - Cc
                                listInt = new List<int>();
                                // This repeats the To lookup for Cc entries, and the rows get
                                // MailModes.Cc.
                                listInt = oMailList.mailInternalUsers.Where((x) => x.MAIL_MODE == (int)MailModes.Cc).Select(x => x.USER_ID).Distinct().ToList();
                                if (listInt.Count > 0)
                                {
                                    oDsLoginName = new DataSet();
                                    saInputParameters = new List<string>();
                                    saInputParameters.Add(String.Join(",", listInt.Select(i => i.ToString()).ToList().ToArray()));
                                    oDsLoginName = oCDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.USER, 243, saInputParameters), false);
                                    if (oDsLoginName != null && oDsLoginName.Tables.Count > 0)
                                    {
                                        for (Int32 i = 0; i < oDsLoginName.Tables[0].Rows.Count; i++)
                                        {
                                            oDataRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                            oDataRow["PROCESS_ID"] = liProcessID;
                                            oDataRow["LOGIN_NAME"] = oDsLoginName.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                            oDataRow["MAIL_MODE"] = (int)MailModes.Cc;
                                            oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oDataRow);
                                        }
                                    }
                                }

                                //Internal - Bcc
                                listInt = new List<int>();
                                // This repeats the same lookup for Bcc entries, and the rows get
                                // MailModes.Bcc.
                                listInt = oMailList.mailInternalUsers.Where((x) => x.MAIL_MODE == (int)MailModes.Bcc).Select(x => x.USER_ID).Distinct().ToList();
                                if (listInt.Count > 0)
                                {
                                    oDsLoginName = new DataSet();
                                    saInputParameters = new List<string>();
                                    saInputParameters.Add(String.Join(",", listInt.Select(i => i.ToString()).ToList().ToArray()));
                                    oDsLoginName = oCDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.USER, 243, saInputParameters), false);
                                    if (oDsLoginName != null && oDsLoginName.Tables.Count > 0)
                                    {
                                        for (Int32 i = 0; i < oDsLoginName.Tables[0].Rows.Count; i++)
                                        {
                                            oDataRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                            oDataRow["PROCESS_ID"] = liProcessID;
                                            oDataRow["LOGIN_NAME"] = oDsLoginName.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                            oDataRow["MAIL_MODE"] = (int)MailModes.Bcc;
                                            oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oDataRow);
                                        }
                                    }
                                }
                            }

                            // External addresses need no database lookup and go straight into
                            // INPUT_MAIL_RECIPIENTS_EXTERNAL.
                            if (oMailList.mailExternalUsers != null && oMailList.mailExternalUsers.Count > 0)
                            {

                                //External - To
                                listString = new List<string>();
                                // Distinct uses the default string comparison, which is
                                // case-sensitive, so "A@x" and "a@x" are both kept as separate
                                // recipients.
                                listString = oMailList.mailExternalUsers.Where((x) => x.MAIL_MODE == (int)MailModes.To).Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                for (int i = 0; i < listString.Count; i++)
                                {
                                    oDataRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                    oDataRow["PROCESS_ID"] = liProcessID;
                                    oDataRow["EXTERNAL_MAIL_ID"] = listString[i];
                                    oDataRow["MAIL_MODE"] = (int)MailModes.To;
                                    oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(oDataRow);
                                }

                                //External - Cc
                                listString = new List<string>();
                                // This does the same for Cc addresses, and the rows get
                                // MailModes.Cc.
                                listString = oMailList.mailExternalUsers.Where((x) => x.MAIL_MODE == (int)MailModes.Cc).Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                for (int i = 0; i < listString.Count; i++)
                                {
                                    oDataRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                    oDataRow["PROCESS_ID"] = liProcessID;
                                    oDataRow["EXTERNAL_MAIL_ID"] = listString[i];
                                    oDataRow["MAIL_MODE"] = (int)MailModes.Cc;
                                    oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(oDataRow);
                                }

                                //External - Bcc
                                listString = new List<string>();
                                // This does the same for Bcc addresses, and the rows get
                                // MailModes.Bcc.
                                listString = oMailList.mailExternalUsers.Where((x) => x.MAIL_MODE == (int)MailModes.Bcc).Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                for (int i = 0; i < listString.Count; i++)
                                {
                                    oDataRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                    oDataRow["PROCESS_ID"] = liProcessID;
                                    oDataRow["EXTERNAL_MAIL_ID"] = listString[i];
                                    oDataRow["MAIL_MODE"] = (int)MailModes.Bcc;
                                    oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(oDataRow);
                                }
                            }
                        }
                        break;
                }

                // This is also reached when no rows were built, such as for other content types or
                // sub-operations, so Success does not mean the dataset was filled.
                liReturnCode = ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // The exception text becomes the parameter of message 1 of the MAIL module, and
                // liReturnCode stays Fail.
                saErrorList = new List<string>();
                saErrorList.Add(ex.Message.ToString());                            
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MAIL, 1, saErrorList),
                                                         string.Empty,
                                                         -1,
                                                         -1,
                                                         string.Empty,
                                                         1);
            }
            finally
            {
                // This runs on every return inside the try, early ones included, so each Start
                // recorded above gets a matching End.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                saErrorList = null;
                saInputParameters = null;
            }
            return liReturnCode;
        }
        #endregion
    }
}
