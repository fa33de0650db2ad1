/*
 * Sends the notification mails for a package step, decides whether a document may be checked out,
 * and builds and validates the input DataSet used to reassign package users. SendPackageMail reads
 * the package's version, number and category. It then queues a documents query plus user queries
 * chosen by the operation, and for each mail fills a fresh CMail schema with one INPUT_MAIN row
 * and its recipient rows before handing it to MailOperations and collecting the returned MAIL_ID.
 * Every method passes the class's moBaton to each helper it creates, and SendPackageMail and the
 * validator report errors by adding to moBaton.Messages instead of throwing. Each method brackets
 * its work with CDiagnostics Start and Stop, with Stop in finally so it also runs on early returns
 * and exceptions. GetSchemaReassignPackage produces the INPUT_MAIN and INPUT_PACKAGE_USERS tables
 * whose required columns ValidateDataReassignPackage checks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using System.Text;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;

namespace PelvaNix
{
    /// <summary>
    /// The class used for handling package related operations
    /// </summary>
    public partial class CPackage
    {
        #region Public Functions.

        /// <summary>
        /// This function sends the package notification mails for the given operation, the created mail ids are returned in sMailIds
        /// </summary>
        /// <returns>ReturnCode</returns>
        public ReturnCode SendPackageMail(int iPackageId, CEnumerator.Package.Operations eOperation, ref string sMailIds, int iUserSequence = 1)
        {
            // The result stays Failure until the last step of the success path, so every early
            // return and the catch report Failure. The mail ids are gathered in sMailIds by
            // overwriting it for the first mail of an operation and appending later ids after a
            // comma.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            ReturnCode eReturnCode = ReturnCode.Failure;
            List<string> lsMessageParameters = null;
            List<string> lsFilterParameters = null;
            List<string> lsSQLS;
            DataSet odsGetData;
            DataSet odsInputDs;
            DataRow odr;
            DataRow[] odrs;
            CDBManager oDBManager = null;
            CTools oTools;
            CMail oMail;
            // -1 is only a starting value: int.TryParse sets its out argument to 0 when parsing
            // fails, so an unreadable VERSION_NO, PACKAGE_CATEGORY or MAIL_ID ends up as 0, not
            // -1.
            int iVersionNo = -1;
            int iPackageCategory = -1;
            int iMailId = -1;
            string sPkgNum = String.Empty;
            string sSubject = String.Empty;
            string sMessage = String.Empty;
            // Fallback name used in the Reject subject when the reject-user query returns no row.
            string sName = "user";
            StringBuilder oSbMessage = null;
            int iType = 0;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                lsFilterParameters = new List<string>();
                odsGetData = new DataSet();

                lsFilterParameters.Add(iPackageId.ToString());
                lsSQLS = new List<string>();
                // First query: one table with the package's version, number and category; the
                // column list given to FilterFields names the columns read just below.
                lsSQLS.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Package, (int)CEnumerator.Package.DataQuery.GetVersionNoandPkgNumber, lsFilterParameters), "VERSION_NO, PACKAGE_NUMBER, PACKAGE_CATEGORY"));
                odsGetData = oDBManager.GetData(lsSQLS);
                // A missing package ends here with package message 69 and Failure; the finally
                // block still stops diagnostics.
                if (odsGetData == null || odsGetData.Tables.Count <= 0 || odsGetData.Tables[0].Rows.Count <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Package, 69), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, ReturnCode.Failure);
                    return eReturnCode;
                }
                // Category 0 words the mails as approval and 1 as review; any other value leaves
                // those words out. An unparsable category becomes 0 through TryParse and is
                // therefore worded as approval.
                int.TryParse(odsGetData.Tables[0].Rows[0]["VERSION_NO"].ToString(), out iVersionNo);
                sPkgNum = odsGetData.Tables[0].Rows[0]["PACKAGE_NUMBER"].ToString();
                int.TryParse(odsGetData.Tables[0].Rows[0]["PACKAGE_CATEGORY"].ToString(), out iPackageCategory);

                // Holds a single line break (AppendLine with no text), inserted between greeting,
                // body and signature of the text mails.
                oSbMessage = new StringBuilder();
                oSbMessage.AppendLine();
                lsSQLS = new List<string>();
                lsFilterParameters = new List<string>();

                lsFilterParameters.Add(iPackageId.ToString());
                // The documents query is always queued first, so in the combined result Tables[0]
                // is the document list that every mail renders as an HTML table.
                lsSQLS.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Package, (int)CEnumerator.Package.DataQuery.GetDocuments, lsFilterParameters), "[Sl.No],[Document Number], [Description],[Due On]"));

                // Each case appends the user queries for its operation; their order fixes which
                // table index each branch below reads.
                switch (eOperation)
                {
                    // Submit queues Tables[1], the package users for this version, and Tables[2],
                    // the current users of the Recipient type.
                    case CEnumerator.Package.Operations.Submit:
                        lsFilterParameters = new List<string>();

                        lsFilterParameters.Add(iPackageId.ToString());
                        lsFilterParameters.Add(iVersionNo.ToString());
                        // Reply passes iUserSequence in this position; Submit passes the literal
                        // "-1".
                        lsFilterParameters.Add("-1");
                        lsSQLS.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Package, (int)CEnumerator.Package.DataQuery.GetAllPackageUsers, lsFilterParameters), "LOGIN_NAME, PACKAGE_SUB_ID, TYPE"));

                        lsFilterParameters = new List<string>();

                        lsFilterParameters.Add(iPackageId.ToString());
                        lsFilterParameters.Add(iVersionNo.ToString());
                        lsFilterParameters.Add(((int)CEnumerator.Package.PackageUserType.Recipient).ToString());
                        lsSQLS.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Package, (int)CEnumerator.Package.DataQuery.GetCurrentPackageUsers, lsFilterParameters), "LOGIN_NAME, PACKAGE_SUB_ID, TYPE"));
                        break;
                    // Reply queues only Tables[1], the users for this version at sequence
                    // iUserSequence; the branch below splits them by their TYPE column.
                    case CEnumerator.Package.Operations.Reply:
                        lsFilterParameters = new List<string>();

                        lsFilterParameters.Add(iPackageId.ToString());
                        lsFilterParameters.Add(iVersionNo.ToString());
                        lsFilterParameters.Add(iUserSequence.ToString());
                        lsSQLS.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Package, (int)CEnumerator.Package.DataQuery.GetAllPackageUsers, lsFilterParameters), "LOGIN_NAME, PACKAGE_SUB_ID, TYPE"));
                        break;
                    // Reject queues Tables[1] from the except-author query and Tables[2] holding
                    // the name of the rejecting user.
                    case CEnumerator.Package.Operations.Reject:
                        lsFilterParameters = new List<string>();

                        lsFilterParameters.Add(iPackageId.ToString());
                        lsFilterParameters.Add(iVersionNo.ToString());
                        // The third filter is one string: the integer values of Approver,
                        // Initiator and Recipient joined with commas.
                        lsFilterParameters.Add(((int)(CEnumerator.Package.PackageUserType.Approver) + "," + (int)(CEnumerator.Package.PackageUserType.Initiator) + "," + (int)(CEnumerator.Package.PackageUserType.Recipient)));
                        lsSQLS.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Package, (int)CEnumerator.Package.DataQuery.GetAllPackageUsersExceptAuthor, lsFilterParameters), "LOGIN_NAME, PACKAGE_SUB_ID, TYPE"));

                        lsFilterParameters = new List<string>();

                        lsFilterParameters.Add(iPackageId.ToString());
                        lsSQLS.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Package, (int)CEnumerator.Package.DataQuery.GetRejectUserName, lsFilterParameters), "USER_NAME"));
                        break;
                }


                // All queued queries run in one GetData call; the results are read by table
                // position in the order the queries were added.
                odsGetData = oDBManager.GetData(lsSQLS);

                // Every operation needs both the document table and the first user table to have
                // rows. When this fails the method returns Failure without adding a message,
                // unlike the package lookup above.
                if (odsGetData != null && odsGetData.Tables.Count > 1 && odsGetData.Tables[0].Rows.Count > 0 && odsGetData.Tables[1].Rows.Count > 0)
                {
                    if (eOperation == CEnumerator.Package.Operations.Submit)
                    {
                        // The Submit subject uses a minute-accurate timestamp from CTools in the
                        // mmm_dd_yyyy_hh_mm_AMPM format, followed by the approval or review
                        // wording chosen by category.
                        sSubject = "On " + oTools.GetDate(CEnumerator.TimeAccuracy.Minute, false, CEnumerator.Utilities.CustomDateFormat.mmm_dd_yyyy_hh_mm_AMPM) + ", Package Number " + sPkgNum + " is submitted to you for ";
                        if (iPackageCategory == 0)
                            sSubject += "approval.";
                        else if (iPackageCategory == 1)
                            sSubject += "review.";

                        // A new CMail is created for each mail, and each mail also gets its own
                        // input DataSet from GetInputSchema.
                        oMail = new CMail(ref moBaton);

                        // The body of this mail is only the HTML table of documents, with no
                        // greeting.
                        sMessage = oTools.CreateHTMLTable(odsGetData.Tables[0]);

                        odsInputDs = new DataSet();
                        // If the mail schema cannot be obtained no mail is sent and the method
                        // returns Failure.
                        if (oMail.GetInputSchema(CEnumerator.Mail.Operations.MailOperations, ref odsInputDs) != ReturnCode.Success)
                        {
                            return eReturnCode;
                        }
                        // One INPUT_MAIN row describes the mail; OBJECT_ID ties it to the package
                        // and OPERATION_ID Send makes it an ordinary send. The literal 40 for
                        // OBJECT_TYPE is used for every mail built in this method.
                        odr = odsInputDs.Tables["INPUT_MAIN"].NewRow();
                        odr["PROCESS_ID"] = 1;
                        odr["SUBJECT"] = sSubject;
                        odr["MESSAGE"] = sMessage;
                        odr["OBJECT_ID"] = iPackageId;
                        odr["OBJECT_TYPE"] = 40;
                        odr["PRIORITY"] = 0;
                        odr["OPERATION_ID"] = (int)CEnumerator.Mail.MailOperations.Send;
                        odsInputDs.Tables["INPUT_MAIN"].Rows.Add(odr);

                        // Every row of Tables[1] becomes a To recipient, identified by LOGIN_NAME
                        // and carrying the same PROCESS_ID 1 as the INPUT_MAIN row.
                        for (int j = 0; j < odsGetData.Tables[1].Rows.Count; j++)
                        {
                            odr = odsInputDs.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                            odr["PROCESS_ID"] = 1;
                            odr["LOGIN_NAME"] = odsGetData.Tables[1].Rows[j]["LOGIN_NAME"].ToString();
                            odr["MAIL_MODE"] = (int)CEnumerator.Mail.RecipientMode.To;
                            odsInputDs.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(odr);
                        }
                        // The DataSet is passed by ref; after success its INPUT_MAIN row is read
                        // back for the MAIL_ID.
                        if (oMail.MailOperations(CEnumerator.Mail.Operations.MailOperations, ref odsInputDs) != ReturnCode.Success)
                        {
                            return eReturnCode;
                        }
                        int.TryParse(odsInputDs.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString(), out iMailId);
                        // Overwrites whatever the caller passed in sMailIds.
                        sMailIds = iMailId.ToString();

                        // READ RECEIPT MAIL
                        if (odsGetData.Tables.Count == 3 && odsGetData.Tables[2].Rows.Count > 0)
                        {
                            // Sent only when Tables[2], the current Recipient-type users, has
                            // rows; it is addressed to the Tables[1] users, like the mail above,
                            // but with OPERATION_ID ReadReceipt.
                            sSubject = "The following package " + sPkgNum + " is submitted for";
                            if (iPackageCategory == 0)
                                sSubject += " approval.";
                            else if (iPackageCategory == 1)
                                sSubject += " review.";

                            oMail = new CMail(ref moBaton);

                            // Text body: greeting, line break, the package number and the sender's
                            // login name with the approval or review wording, then the document
                            // table and a signature with the login name.
                            sMessage = "Greetings," + oSbMessage.ToString() + sPkgNum + " is submitted by " + moBaton.msLoginName + " for";
                            if (iPackageCategory == 0)
                                sMessage += " approval";
                            else if (iPackageCategory == 1)
                                sMessage += " review"; ;
                            sMessage += ", please find the document details below.";
                            sMessage += oTools.CreateHTMLTable(odsGetData.Tables[0]);
                            sMessage += oSbMessage.ToString() + "Regards," + oSbMessage.ToString() + moBaton.msLoginName;

                            odsInputDs = new DataSet();
                            if (oMail.GetInputSchema(CEnumerator.Mail.Operations.MailOperations, ref odsInputDs) != ReturnCode.Success)
                            {
                                return eReturnCode;
                            }
                            odr = odsInputDs.Tables["INPUT_MAIN"].NewRow();
                            odr["PROCESS_ID"] = 1;
                            odr["SUBJECT"] = sSubject;
                            odr["MESSAGE"] = sMessage;
                            odr["OBJECT_ID"] = iPackageId;
                            odr["OBJECT_TYPE"] = 40;
                            odr["PRIORITY"] = 0;
                            odr["OPERATION_ID"] = (int)CEnumerator.Mail.MailOperations.ReadReceipt;
                            odsInputDs.Tables["INPUT_MAIN"].Rows.Add(odr);

                            for (int j = 0; j < odsGetData.Tables[1].Rows.Count; j++)
                            {
                                odr = odsInputDs.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                odr["PROCESS_ID"] = 1;
                                odr["LOGIN_NAME"] = odsGetData.Tables[1].Rows[j]["LOGIN_NAME"].ToString();
                                odr["MAIL_MODE"] = (int)CEnumerator.Mail.RecipientMode.To;
                                odsInputDs.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(odr);
                            }

                            if (oMail.MailOperations(CEnumerator.Mail.Operations.MailOperations, ref odsInputDs) != ReturnCode.Success)
                            {
                                return eReturnCode;
                            }

                            // Appending gives, for example, ids 101 and 102 as "101,102"; if
                            // sMailIds is still empty the id is used alone.
                            int.TryParse(odsInputDs.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString(), out iMailId);
                            if (sMailIds.Length > 0)
                            {
                                sMailIds += ("," + iMailId.ToString());
                            }
                            else
                            {
                                sMailIds = iMailId.ToString();
                            }
                        }
                    }
                    else if (eOperation == CEnumerator.Package.Operations.Reply)
                    {
                        // Reply: rows of Tables[1] whose TYPE equals the Approver value get a mail
                        // saying the package is submitted to them.
                        odrs = odsGetData.Tables[1].Select("TYPE =" + (int)CEnumerator.Package.PackageUserType.Approver);
                        if (odrs != null && odrs.Length > 0)
                        {
                            // The date is fetched at day accuracy, parsed back with
                            // Convert.ToDateTime and reformatted with the dd-MMM-yyyy pattern:
                            // two-digit day, three-letter month, four-digit year.
                            sSubject = "On " + Convert.ToDateTime(oTools.GetDate(CEnumerator.TimeAccuracy.Day, false, CEnumerator.Utilities.CustomDateFormat.dd_mmm_yyyy)).ToString("dd-MMM-yyyy") + ", Package Number " + sPkgNum + " is submitted to you for ";
                            if (iPackageCategory == 0)
                                sSubject += "approval.";
                            else if (iPackageCategory == 1)
                                sSubject += "review.";

                            oMail = new CMail(ref moBaton);

                            sMessage = oTools.CreateHTMLTable(odsGetData.Tables[0]);

                            odsInputDs = new DataSet();
                            if (oMail.GetInputSchema(CEnumerator.Mail.Operations.MailOperations, ref odsInputDs) != ReturnCode.Success)
                            {
                                return eReturnCode;
                            }
                            odr = odsInputDs.Tables["INPUT_MAIN"].NewRow();
                            odr["PROCESS_ID"] = 1;
                            odr["SUBJECT"] = sSubject;
                            odr["MESSAGE"] = sMessage;
                            odr["OBJECT_ID"] = iPackageId;
                            odr["OBJECT_TYPE"] = 40;
                            odr["PRIORITY"] = 0;
                            odr["OPERATION_ID"] = (int)CEnumerator.Mail.MailOperations.Send;
                            odsInputDs.Tables["INPUT_MAIN"].Rows.Add(odr);

                            // Only the selected approver rows are recipients here, not all of
                            // Tables[1].
                            for (int j = 0; j < odrs.Length; j++)
                            {
                                odr = odsInputDs.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                odr["PROCESS_ID"] = 1;
                                odr["LOGIN_NAME"] = odrs[j]["LOGIN_NAME"].ToString();
                                odr["MAIL_MODE"] = (int)CEnumerator.Mail.RecipientMode.To;
                                odsInputDs.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(odr);
                            }

                            if (oMail.MailOperations(CEnumerator.Mail.Operations.MailOperations, ref odsInputDs) != ReturnCode.Success)
                            {
                                return eReturnCode;
                            }
                            int.TryParse(odsInputDs.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString(), out iMailId);
                            // Set, not appended; when there are no approver rows this line is
                            // skipped and sMailIds keeps the value the caller passed, which the
                            // mails below then append to.
                            sMailIds = iMailId.ToString();
                        }

                        // INFORMATION MAIL
                        odrs = odsGetData.Tables[1].Select("TYPE =" + (int)CEnumerator.Package.PackageUserType.Recipient);
                        // Information mail to the Recipient-type users saying the approval or
                        // review is complete, with a greeting and signature like the Submit
                        // read-receipt mail.
                        if (odrs != null && odrs.Length > 0)
                        {
                            if (iPackageCategory == 0)
                                sSubject = "Approval ";
                            else if (iPackageCategory == 1)
                                sSubject = "Review ";
                            // With category 0 and package number P1 this gives "Approval completed
                            // for package P1".
                            sSubject += "completed for package " + sPkgNum;

                            oMail = new CMail(ref moBaton);

                            sMessage = "Greetings," + oSbMessage.ToString() + sPkgNum + " is";
                            if (iPackageCategory == 0)
                                sMessage += " approved";
                            else if (iPackageCategory == 1)
                                sMessage += " reviewed";
                            sMessage += ", please find the document details below.";
                            sMessage += oTools.CreateHTMLTable(odsGetData.Tables[0]);
                            sMessage += oSbMessage.ToString() + "Regards," + oSbMessage.ToString() + moBaton.msLoginName;

                            odsInputDs = new DataSet();
                            if (oMail.GetInputSchema(CEnumerator.Mail.Operations.MailOperations, ref odsInputDs) != ReturnCode.Success)
                            {
                                return eReturnCode;
                            }
                            odr = odsInputDs.Tables["INPUT_MAIN"].NewRow();
                            odr["PROCESS_ID"] = 1;
                            odr["SUBJECT"] = sSubject;
                            odr["MESSAGE"] = sMessage;
                            odr["OBJECT_ID"] = iPackageId;
                            odr["OBJECT_TYPE"] = 40;
                            odr["PRIORITY"] = 0;
                            odr["OPERATION_ID"] = (int)CEnumerator.Mail.MailOperations.Send;
                            odsInputDs.Tables["INPUT_MAIN"].Rows.Add(odr);

                            for (int j = 0; j < odrs.Length; j++)
                            {
                                odr = odsInputDs.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                odr["PROCESS_ID"] = 1;
                                odr["LOGIN_NAME"] = odrs[j]["LOGIN_NAME"].ToString();
                                odr["MAIL_MODE"] = (int)CEnumerator.Mail.RecipientMode.To;
                                odsInputDs.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(odr);
                            }

                            if (oMail.MailOperations(CEnumerator.Mail.Operations.MailOperations, ref odsInputDs) != ReturnCode.Success)
                            {
                                return eReturnCode;
                            }

                            int.TryParse(odsInputDs.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString(), out iMailId);
                            if (sMailIds.Length > 0)
                            {
                                sMailIds += ("," + iMailId.ToString());
                            }
                            else
                            {
                                sMailIds = iMailId.ToString();
                            }
                        }

                        // PACKAGE COMPLETED MAIL (AT FINAL REVIEW)
                        if (iPackageCategory == 1)
                        {
                            // Only review packages (category 1) reach this mail, which goes to the
                            // rows whose TYPE is PackageComplete; the subject names the current
                            // login and a minute-accurate time.
                            odrs = odsGetData.Tables[1].Select("TYPE = " + (int)CEnumerator.Package.PackageUserType.PackageComplete);
                            if (odrs != null && odrs.Length > 0)
                            {
                                sSubject = moBaton.msLoginName + " has completed review of Package Number " + sPkgNum + " on " + oTools.GetDate(CEnumerator.TimeAccuracy.Minute, false, CEnumerator.Utilities.CustomDateFormat.mmm_dd_yyyy_hh_mm_AMPM);

                                oMail = new CMail(ref moBaton);

                                sMessage = oTools.CreateHTMLTable(odsGetData.Tables[0]);

                                odsInputDs = new DataSet();
                                if (oMail.GetInputSchema(CEnumerator.Mail.Operations.MailOperations, ref odsInputDs) != ReturnCode.Success)
                                {
                                    return eReturnCode;
                                }
                                odr = odsInputDs.Tables["INPUT_MAIN"].NewRow();
                                odr["PROCESS_ID"] = 1;
                                odr["SUBJECT"] = sSubject;
                                odr["MESSAGE"] = sMessage;
                                odr["OBJECT_ID"] = iPackageId;
                                odr["OBJECT_TYPE"] = 40;
                                odr["PRIORITY"] = 0;
                                odr["OPERATION_ID"] = (int)CEnumerator.Mail.MailOperations.Send;
                                odsInputDs.Tables["INPUT_MAIN"].Rows.Add(odr);

                                for (int j = 0; j < odrs.Length; j++)
                                {
                                    odr = odsInputDs.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                    odr["PROCESS_ID"] = 1;
                                    odr["LOGIN_NAME"] = odrs[j]["LOGIN_NAME"].ToString();
                                    odr["MAIL_MODE"] = (int)CEnumerator.Mail.RecipientMode.To;
                                    odsInputDs.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(odr);
                                }

                                if (oMail.MailOperations(CEnumerator.Mail.Operations.MailOperations, ref odsInputDs) != ReturnCode.Success)
                                {
                                    return eReturnCode;
                                }
                                int.TryParse(odsInputDs.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString(), out iMailId);
                                if (sMailIds.Length > 0)
                                {
                                    sMailIds += ("," + iMailId.ToString());
                                }
                                else
                                {
                                    sMailIds = iMailId.ToString();
                                }
                            }
                        }
                    }
                    else if (eOperation == CEnumerator.Package.Operations.Reject)
                    {
                        // The rejecting user's name comes from Tables[2] when that table exists
                        // and has a row; otherwise the subject keeps "user".
                        if (odsGetData.Tables.Count == 3 && odsGetData.Tables[2].Rows.Count > 0)
                        {
                            sName = odsGetData.Tables[2].Rows[0]["USER_NAME"].ToString();
                        }
                        // Uses the same day-accurate dd-MMM-yyyy date as the Reply approver mail.
                        sSubject = "Package Number " + sPkgNum + " is rejected by " + sName + " on " + Convert.ToDateTime(oTools.GetDate(CEnumerator.TimeAccuracy.Day, false, CEnumerator.Utilities.CustomDateFormat.dd_mmm_yyyy)).ToString("dd-MMM-yyyy") + ".";

                        oMail = new CMail(ref moBaton);

                        sMessage = oTools.CreateHTMLTable(odsGetData.Tables[0]);

                        odsInputDs = new DataSet();
                        if (oMail.GetInputSchema(CEnumerator.Mail.Operations.MailOperations, ref odsInputDs) != ReturnCode.Success)
                        {
                            return eReturnCode;
                        }
                        odr = odsInputDs.Tables["INPUT_MAIN"].NewRow();
                        odr["PROCESS_ID"] = 1;
                        odr["SUBJECT"] = sSubject;
                        odr["MESSAGE"] = sMessage;
                        odr["OBJECT_ID"] = iPackageId;
                        odr["OBJECT_TYPE"] = 40;
                        odr["PRIORITY"] = 0;
                        // The reject mail is sent with OPERATION_ID ReadReceipt rather than Send.
                        odr["OPERATION_ID"] = (int)CEnumerator.Mail.MailOperations.ReadReceipt;
                        odsInputDs.Tables["INPUT_MAIN"].Rows.Add(odr);

                        // Every except-author row becomes a recipient with one exception: a row
                        // whose login equals the current login and whose TYPE is Approver is
                        // skipped, so the rejecting approver is not mailed. Rows with an empty
                        // LOGIN_NAME or TYPE skip the check and are still added.
                        for (int j = 0; j < odsGetData.Tables[1].Rows.Count; j++)
                        {
                            if (odsGetData.Tables[1].Rows[j]["LOGIN_NAME"].ToString().Length > 0 && odsGetData.Tables[1].Rows[j]["TYPE"].ToString().Length > 0)
                            {
                                int.TryParse(odsGetData.Tables[1].Rows[j]["TYPE"].ToString(), out iType);
                                if (eOperation == CEnumerator.Package.Operations.Reject &&
                                    odsGetData.Tables[1].Rows[j]["LOGIN_NAME"].ToString().Equals(moBaton.msLoginName) &&
                                    iType == ((int)CEnumerator.Package.PackageUserType.Approver))
                                {
                                    continue;
                                }
                            }

                            odr = odsInputDs.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                            odr["PROCESS_ID"] = 1;
                            odr["LOGIN_NAME"] = odsGetData.Tables[1].Rows[j]["LOGIN_NAME"].ToString();
                            odr["MAIL_MODE"] = (int)CEnumerator.Mail.RecipientMode.To;
                            odsInputDs.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(odr);
                        }

                        if (oMail.MailOperations(CEnumerator.Mail.Operations.MailOperations, ref odsInputDs) != ReturnCode.Success)
                        {
                            return eReturnCode;
                        }

                        int.TryParse(odsInputDs.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString(), out iMailId);
                        // Reject sends a single mail, so sMailIds is replaced by its one id.
                        sMailIds = iMailId.ToString();
                    }

                    // Reached after every mail of the chosen operation succeeded, and also when a
                    // Reply branch found no matching users and sent nothing.
                    eReturnCode = ReturnCode.Success;
                }
            }
            catch (Exception eException)
            {
                // Any exception, such as a table or column missing by name, becomes package
                // message 1 carrying the exception text, and the method returns Failure.
                lsMessageParameters = new List<string>();
                lsMessageParameters.Add(eException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Package, 1, lsMessageParameters, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, ReturnCode.Failure);
            }
            finally
            {

                // Runs on every exit path, including the early returns inside try.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                oDiag = null;
                lsMessageParameters = null;
                oSbMessage = null;
                oDBManager = null;
                odsGetData = null;
                odsInputDs = null;
                oMail = null;
                lsSQLS = null;
                oTools = null;
                lsFilterParameters = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Checks whether a document can be checked out at current point in the current package
        /// </summary>
        public bool CanUserCheckoutDocument(int iDocId, string loginName)
        {
            // Starts as true, so the answer is true unless the first query reports a positive
            // count and the creator query does not. Traces: CNT 0 returns true at once; CNT 3 with
            // creator CNT 0 returns false; CNT 3 with creator CNT 1 returns true.
            bool res = true;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            List<string> lsMessageParameters = null;
            List<string> lsFilterParameters;
            DataSet odsGetData;
            CDBManager oDBManager = null;
            // TryParse resets cnt to 0 on unparsable text, which takes the early true return.
            int cnt = -1;

            // There is no catch, so database or lookup exceptions propagate to the caller after
            // finally stops diagnostics.
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oDBManager = new CDBManager(ref moBaton);
                lsMessageParameters = new List<string>();
                odsGetData = new DataSet();

                // This list holds the parameters for GetSQL, here only the document id, while
                // lsFilterParameters carries the generated SQL to GetData.
                lsMessageParameters.Add(iDocId.ToString());
                lsFilterParameters = new List<string>();
                lsFilterParameters.Add(CSQLManager.GetSQL(CEnumerator.Modules.Package, (int)CEnumerator.Package.DataQuery.DocCinEditable, lsMessageParameters));
                odsGetData = oDBManager.GetData(lsFilterParameters);

                // If the query returns no table or no row, res stays true and the creator check
                // still runs.
                if (odsGetData != null && odsGetData.Tables.Count > 0 && odsGetData.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(odsGetData.Tables[0].Rows[0]["CNT"].ToString(), out cnt);
                    if (cnt == 0)
                    {
                        // Returning inside try still runs the finally block.
                        return res;
                    }
                    if (cnt > 0)
                    {
                        res = false;
                    }
                }

                lsMessageParameters = new List<string>();
                odsGetData = new DataSet();

                lsMessageParameters.Add(iDocId.ToString());
                // The creator check is made against the given login name.
                lsMessageParameters.Add(loginName);
                lsFilterParameters = new List<string>();
                // The second query takes the document id and loginName; a positive CNT sets res
                // back to true, overriding the false from the first check.
                lsFilterParameters.Add(CSQLManager.GetSQL(CEnumerator.Modules.Package, (int)CEnumerator.Package.DataQuery.IsUserPkgCreator, lsMessageParameters));
                odsGetData = oDBManager.GetData(lsFilterParameters);

                if (odsGetData != null && odsGetData.Tables.Count > 0 && odsGetData.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(odsGetData.Tables[0].Rows[0]["CNT"].ToString(), out cnt);
                    if (cnt > 0)
                    {
                        res = true;
                    }
                }
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                oDiag = null;
                oDBManager = null;
                odsGetData = null;
                lsMessageParameters = null;
                lsFilterParameters = null;
            }
            return res;
        }

        /// <summary>
        /// This function returns the schema to reassign packages, the ouput is the DataSet
        /// </summary>
        /// <returns>DataSet</returns>
        public DataSet GetSchemaReassignPackage()
        {
            // The DataSet is created before try and returned to the caller; with no catch, an
            // error from CTools propagates instead of returning a partly built set.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet odsDataSet = new DataSet();
            DataTable odtDataTable = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                CTools oTools = new CTools(ref moBaton);

                odtDataTable = new DataTable();
                // INPUT_MAIN names the package to reassign per process; PROCESS_ID is added with
                // two extra false arguments, unlike the other columns.
                odtDataTable.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref odtDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);
                oTools.AddInputDataColumn(ref odtDataTable, "PACKAGE_ID", CEnumerator.DBManager.DataTypes.Integer);
                odsDataSet.Tables.Add(odtDataTable);

                odtDataTable = new DataTable();
                // INPUT_PACKAGE_USERS lists the users for the package and shares PROCESS_ID with
                // INPUT_MAIN; its columns are the required fields that ValidateDataReassignPackage
                // checks for this table.
                odtDataTable.TableName = "INPUT_PACKAGE_USERS";
                oTools.AddInputDataColumn(ref odtDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);
                oTools.AddInputDataColumn(ref odtDataTable, "PACKAGE_SUB_ID", CEnumerator.DBManager.DataTypes.Integer);
                oTools.AddInputDataColumn(ref odtDataTable, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.VarChar);
                oTools.AddInputDataColumn(ref odtDataTable, "TYPE", CEnumerator.DBManager.DataTypes.Integer);
                oTools.AddInputDataColumn(ref odtDataTable, "SEQUENCE", CEnumerator.DBManager.DataTypes.Integer);
                oTools.AddInputDataColumn(ref odtDataTable, "PLAN_FINISH_DATE", CEnumerator.DBManager.DataTypes.DateTime);
                oTools.AddInputDataColumn(ref odtDataTable, "OPERATION", CEnumerator.DBManager.DataTypes.Integer);
                odsDataSet.Tables.Add(odtDataTable);

                // PROCESS_ID is the primary key of INPUT_MAIN, so the DataTable refuses a second
                // main row with the same PROCESS_ID.
                odsDataSet.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[1] { odsDataSet.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                oDiag = null;
                odtDataTable = null;
            }
            return odsDataSet;
        }
        #endregion Public Functions.

        #region Private Function

        /// <summary>
        /// This function validates the input dataset.
        /// </summary>
        /// <returns>ReturnCode</returns>
        private ReturnCode ValidateDataReassignPackage(DataSet oDsInput)
        {
            // Failure is returned when the input is null, has fewer than two tables, or either
            // table check fails; messages from the table checks are collected in loMessages and
            // handed to moBaton.Messages in finally.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            ReturnCode eRetVal = ReturnCode.Success;
            string sTableName = string.Empty;
            string sRequiredFields = string.Empty;
            string sForeignKeys = string.Empty;
            List<CMessage> loMessages = null;
            List<string> lsMessageParameters = null;
            bool flag1 = false;
            bool flag2 = true;
            bool flag3 = true;
            bool flag4 = true;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // These throws are caught by the method's own catch, which turns them into package
                // message 1 and Failure, so callers never see the exception.
                if (oDsInput == null)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Package, 2));
                }
                if (oDsInput.Tables.Count < 2)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Utility, 36));
                }

                loMessages = new List<CMessage>();
                CTools oTools = new CTools(ref moBaton);

                // INPUT_MAIN must supply PROCESS_ID and PACKAGE_ID, and the same two names are
                // passed as its foreign-key list.
                sTableName = "INPUT_MAIN";
                sRequiredFields = "PROCESS_ID, PACKAGE_ID";
                sForeignKeys = "PROCESS_ID, PACKAGE_ID";
                flag1 = oTools.ValidateInputDataTable(CEnumerator.Modules.Package, ref loMessages, ref oDsInput, sTableName, sRequiredFields, sForeignKeys);

                // Both tables are validated even when the first check fails, so one call reports
                // the problems of both.
                sTableName = "INPUT_PACKAGE_USERS";
                sRequiredFields = "PROCESS_ID, PACKAGE_SUB_ID, LOGIN_NAME, TYPE, SEQUENCE, PLAN_FINISH_DATE, OPERATION";
                // No foreign keys are checked for the user table.
                sForeignKeys = string.Empty;
                flag2 = oTools.ValidateInputDataTable(CEnumerator.Modules.Package, ref loMessages, ref oDsInput, sTableName, sRequiredFields, sForeignKeys);


                // Any false result from the table checks turns the overall result into Failure.
                if (!flag1 || !flag2 || !flag3 || !flag4)
                {
                    eRetVal = ReturnCode.Failure;
                }
            }
            catch (Exception eException)
            {
                eRetVal = ReturnCode.Failure;
                lsMessageParameters = new List<string>();
                lsMessageParameters.Add(eException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Package, 1, lsMessageParameters, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, ReturnCode.Failure);
            }
            finally
            {
                // Collected validation messages reach the baton even when an exception interrupted
                // the validation.
                if (loMessages != null && loMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(loMessages);
                }
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                oDiag = null;
                sTableName = null;
                sRequiredFields = null;
                sForeignKeys = null;
                loMessages = null;
                lsMessageParameters = null;
            }
            return eRetVal;
        }

        #endregion Private Function
    }
}
