/*
 * Loads document details and signed web links for a transmittal mail, sends pending-timesheet
 * reminder mails to approvers, and registers or removes device push tokens and sends mobile push
 * notifications. Every method builds its helper objects from the shared moBaton and reports errors
 * to moBaton.Messages instead of throwing. Each one brackets its work with diagnosis START and
 * STOP calls. SQL text comes from SQLFmt by module and query number, is gathered into a list, and
 * is run as one batch through CDBManager. ManagePushNotificationRegister calls
 * ValidateManagePushNotificationRegister before it changes the register.
 */
namespace PelvaNix
{
#region [Namespace's]
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Wrench_Shared;
using Wrench_Utilities;
using SQLFmt = Wrench_SQLBank.CSQLManager;
using Msg = Wrench_MessageBank.CMsgManager;
using Enums = Wrench_Shared.CEnumerator;
using DataContract = Wrench_DataContract;
using Wrench_SQLBank;
using Wrench_MessageBank;
using System.Security.Cryptography;
using System.Web;
using Wrench_DataContract.Utilities;
                    
#endregion

    public partial class CNotifications
    {


        /// <summary>
        /// Method to get document details, object filter wise details(issue, transmittal etc),.
        /// </summary>
        /// <param name="iTransID">The i trans ID.</param>
        /// <param name="iServerID">The i server ID.</param>
        /// <param name="documentCustomPropertyColumnsToMap"></param>
        /// <param name="oDstransmittalDocumentRelatedDetails">The o dstransmittal document related details.</param>
        /// <param name="errorMessage">The error message.</param>
        /// <returns>
        /// structured output returned from data context layer.
        /// </returns>
        public Enums.ReturnCode GettransmittalDocumentRelatedDetailsForMailSendingNew(int iTransID, int iServerID,
                                                            string documentCustomPropertyColumnsToMap,
                                                            ref DataSet oDstransmittalDocumentRelatedDetails, ref string errorMessage)
        {
            #region Variables...

            // Stays Failed unless the try block reaches its end, so any exception makes the method
            // return Failed. When the input guard below is not met, the method still returns
            // Successful and leaves the DataSet unchanged.
            Enums.ReturnCode eReturnCode = Enums.ReturnCode.Failed;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            string strDocumentId = string.Empty;
            string strINTATOMURL = string.Empty;
            string strEXTATOMURL = string.Empty;
            List<string> strParamsList;
            List<string> oLstResult = new List<string>();
            List<string> oLstParams = null;
            DataSet oDsResults = new DataSet();
            CDBManager oDBManager = null;
            CCryptography oCCryptography;

            #endregion

            try
            {
                #region  Diagnosis Starts...  

                oDiagnostics.WrenchDiagnosis(Enums.DiagnosisTrigger.START);

                #endregion

                oDBManager = new CDBManager(ref moBaton);
                oCCryptography = new CCryptography(ref moBaton);
                // Nothing is queried unless there is a positive transaction id and at least one
                // OBJECT_DETAILS row. The caller's DataSet must also hold a DOC_DETAILS table with
                // an IDOC_ID column, because later steps use it without checking.
                if ((iTransID > 0) && oDstransmittalDocumentRelatedDetails != null && oDstransmittalDocumentRelatedDetails.Tables.Count > 0
                    && oDstransmittalDocumentRelatedDetails.Tables.Contains("OBJECT_DETAILS")
                    && oDstransmittalDocumentRelatedDetails.Tables["OBJECT_DETAILS"].Rows.Count > 0)
                {
                    strParamsList = new List<string>();
                    // Builds a comma list of every object's IDOC_ID; rows 12 and 40 give "12,40".
                    // Field<int> throws on a null id, and the catch below turns that into a Failed
                    // result.
                    strDocumentId = string.Join(",", oDstransmittalDocumentRelatedDetails.Tables["OBJECT_DETAILS"].
                    AsEnumerable().Select(r => r.Field<int>("IDOC_ID")));
                    
                    // OBJECT_DETAILS has at least one row here, so the list is not blank and
                    // queries 5 and 6 always hold result positions 0 and 1, which the table
                    // indexes below rely on.
                    if(!string.IsNullOrWhiteSpace(strDocumentId))
                    {
                        strParamsList.Add(strDocumentId);
                        oLstResult.Add(SQLFmt.GetSQL(Enums.Modules.WRENCH_COMMUNICATION, 5, strParamsList));
                        oLstResult.Add(SQLFmt.GetSQL(Enums.Modules.WRENCH_COMMUNICATION, 6, strParamsList));
                    }

                    strParamsList = null;

                    // A fresh list keeps the document ids out of the parameters for query 7, which
                    // takes only the transaction id.
                    strParamsList = new List<string>();
                    strParamsList.Add(iTransID.ToString());
                    oLstResult.Add(SQLFmt.GetSQL(Enums.Modules.WRENCH_COMMUNICATION, 7, strParamsList));

                    // Query 8 is read further down for INTERNAL_ATOM_URL and EXTERNAL_ATOM_URL. It
                    // is added only for a positive server id, which moves every later result one
                    // position down.
                    if (iServerID > 0)
                    {
                        strParamsList = null;
                        strParamsList = new List<string>();
                        strParamsList.Add(iServerID.ToString());
                        oLstResult.Add(SQLFmt.GetSQL(Enums.Modules.WRENCH_COMMUNICATION, 8, strParamsList));
                    }
                    if (!string.IsNullOrWhiteSpace(documentCustomPropertyColumnsToMap))
                    {
                        // The list still holds the previous single parameter at this point, so it
                        // is cleared before queries 9 and 10 get their own parameters.
                        strParamsList.Clear();
                        strParamsList.Add(iTransID.ToString());
                        strParamsList.Add(documentCustomPropertyColumnsToMap);
                        oLstResult.Add(SQLFmt.GetSQL(Enums.Modules.WRENCH_COMMUNICATION, 9, strParamsList));

                        strParamsList.Clear();
                        string lovColumns = string.Empty;
                        // The string filled here is passed as the third parameter of query 10. It
                        // is not used anywhere else.
                        FormattedCustomPropertyLovString(ref lovColumns);
                        strParamsList.Add(iTransID.ToString());
                        strParamsList.Add(documentCustomPropertyColumnsToMap);
                        strParamsList.Add(lovColumns);
                        oLstResult.Add(SQLFmt.GetSQL(Enums.Modules.WRENCH_COMMUNICATION, 10, strParamsList));
                    }

                    // Runs the whole batch at once; each statement yields one table, in the order
                    // the statements were added.
                    oDsResults = oDBManager.GetData(oLstResult, false);
                    // Shifts the indexes of the custom-property results when query 8 was skipped.
                    // With no server id and custom columns given, the batch is 5,6,7,9,10, so
                    // query 9 is table 3 (4-1) and query 10 is table 4 (5-1).
                    int iTableOffset = (iServerID > 0) ? 0 : 1;

                    if (oDsResults != null && oDsResults.Tables.Count > 0)
                    {
                        // Setting IDOC_ID as the key makes each Merge below update the matching
                        // document row instead of appending a duplicate. Rows whose id is not yet
                        // present are added.
                        oDstransmittalDocumentRelatedDetails.Tables["DOC_DETAILS"].PrimaryKey
                            = new DataColumn[] { oDstransmittalDocumentRelatedDetails.Tables["DOC_DETAILS"].Columns["IDOC_ID"] };
                        if (oDsResults.Tables[0].Rows.Count > 0)
                        {
                            // Query 5 returns the id as OBJECT_ID. Renaming it lets the merge
                            // match it against the IDOC_ID key.
                            oDsResults.Tables[0].Columns["OBJECT_ID"].ColumnName = "IDOC_ID";
                            oDstransmittalDocumentRelatedDetails.Tables["DOC_DETAILS"].Merge(oDsResults.Tables[0]);
                        }
                        // Tables 1 and 2 (queries 6 and 7) are merged as they are, so any column
                        // not yet in DOC_DETAILS is added to it.
                        if (oDsResults.Tables.Count > 1 && oDsResults.Tables[1].Rows.Count > 0)
                            oDstransmittalDocumentRelatedDetails.Tables["DOC_DETAILS"].Merge(oDsResults.Tables[1]);
                        if (oDsResults.Tables.Count > 2 && oDsResults.Tables[2].Rows.Count > 0)
                            oDstransmittalDocumentRelatedDetails.Tables["DOC_DETAILS"].Merge(oDsResults.Tables[2]);
                        // The server URLs are read only from the first row, and only when query 8
                        // was part of the batch.
                        if (iServerID > 0 && oDsResults.Tables.Count > 3 && oDsResults.Tables[3].Rows.Count > 0)
                        {
                            strINTATOMURL = oDsResults.Tables[3].Rows[0]["INTERNAL_ATOM_URL"].ToString();
                            strEXTATOMURL = oDsResults.Tables[3].Rows[0]["EXTERNAL_ATOM_URL"].ToString();
                        }
                        // Custom-property values from query 9; the Tables.Count test keeps the
                        // index in range when the optional queries were not added.
                        if (oDsResults.Tables.Count > 4 - iTableOffset && oDsResults.Tables[4 - iTableOffset].Rows.Count > 0)
                            oDstransmittalDocumentRelatedDetails.Tables["DOC_DETAILS"].Merge(oDsResults.Tables[4 - iTableOffset]);
                        if (oDsResults.Tables.Count > 5 - iTableOffset && oDsResults.Tables[5 - iTableOffset].Rows.Count > 0)
                        {
                            try
                            {
                                // ToArray takes a copy of the column list, so columns can be
                                // removed inside the loop without breaking the enumeration.
                                foreach (DataColumn column in oDsResults.Tables[5 - iTableOffset].Columns.Cast<DataColumn>().ToArray())
                                {
                                    // A column is dropped only when every row is null in it. Such
                                    // a column then takes no part in the merge and cannot
                                    // overwrite existing DOC_DETAILS values with nulls.
                                    if (oDsResults.Tables[5 - iTableOffset].AsEnumerable().All(dr => dr.IsNull(column)))
                                    {
                                        oDsResults.Tables[5 - iTableOffset].Columns.Remove(column);
                                    }
                                }
                                // MissingSchemaAction.Ignore merges only the columns DOC_DETAILS
                                // already has. Any failure in this step is swallowed, so the rest
                                // of the method still runs.
                                oDstransmittalDocumentRelatedDetails.Tables["DOC_DETAILS"].Merge(oDsResults.Tables[5 - iTableOffset], false, MissingSchemaAction.Ignore);
                            }
                            catch
                            {

                            }

                        }
                    }
                    // Links are built only when at least one document row exists after the merges.
                    if (oDstransmittalDocumentRelatedDetails != null && oDstransmittalDocumentRelatedDetails.Tables.Count > 0
                    && oDstransmittalDocumentRelatedDetails.Tables.Contains("DOC_DETAILS")
                    && oDstransmittalDocumentRelatedDetails.Tables["DOC_DETAILS"].Rows.Count > 0)
                    {
                        string scrambleString = string.Empty;
                        string weblinkUrl = string.Empty;
                        if (!string.IsNullOrWhiteSpace(strINTATOMURL))
                        {
                            // Columns.Add throws when the column already exists, so a DataSet that
                            // already has INTERNAL_WEB_LINK or EXTERNAL_WEB_LINK ends in the catch
                            // block with a Failed result.
                            oDstransmittalDocumentRelatedDetails.Tables["DOC_DETAILS"].Columns.Add("INTERNAL_WEB_LINK", Type.GetType("System.String"));
                        }
                        if (!string.IsNullOrWhiteSpace(strEXTATOMURL))
                        {
                            oDstransmittalDocumentRelatedDetails.Tables["DOC_DETAILS"].Columns.Add("EXTERNAL_WEB_LINK", Type.GetType("System.String"));
                        }
                        // Each document row gets its own token, because the token includes that
                        // row's id, revision and version.
                        for (int docItr = 0; docItr < oDstransmittalDocumentRelatedDetails.Tables["DOC_DETAILS"].Rows.Count; docItr++)
                        {
                            // The plain token combines IDOC_ID, INT_REV_NO and VERSION_NO with
                            // GenoKey and ViewID fixed at -1. For id 7, revision 2 and version 3
                            // it reads
                            // "DocumnetID=7_ATOM_RevisionNo=2_ATOM_GenoKey=-1_ATOM_ViewID=-1_ATOM_VersionNo=3".
                            scrambleString = "DocumnetID=" + oDstransmittalDocumentRelatedDetails.Tables["DOC_DETAILS"].Rows[docItr]["IDOC_ID"] 
                                + "_ATOM_RevisionNo=" +   oDstransmittalDocumentRelatedDetails.Tables["DOC_DETAILS"].Rows[docItr]["INT_REV_NO"]   
                                + "_ATOM_GenoKey=-1_ATOM_ViewID=-1_ATOM_VersionNo=" + oDstransmittalDocumentRelatedDetails.Tables["DOC_DETAILS"].Rows[docItr]["VERSION_NO"]
                                +"";
                            // Only the encrypted token goes into the link, so the raw ids never
                            // appear in the mail.
                            scrambleString = oCCryptography.EncryptString(scrambleString.Trim());

                            if (!string.IsNullOrWhiteSpace(strINTATOMURL))
                            {
                                // The encrypted token is URL-encoded so it stays a single query
                                // value. The anchor text is the row's DOC_NO, and the server URL
                                // is used exactly as stored.
                                weblinkUrl = "<a href=\"" + strINTATOMURL + "/DocumentDetails/DisplayDocumentDetails?DocumentID=" + HttpUtility.UrlEncode(scrambleString) + "\">" + oDstransmittalDocumentRelatedDetails.Tables["DOC_DETAILS"].Rows[docItr]["DOC_NO"]+ "</a>";
                                oDstransmittalDocumentRelatedDetails.Tables["DOC_DETAILS"].Rows[docItr]["INTERNAL_WEB_LINK"] = weblinkUrl.ToString();
                            }
                            if (!string.IsNullOrWhiteSpace(strEXTATOMURL))
                            {
                                // Same link built on the external server URL, reusing the token
                                // already encrypted for this row.
                                weblinkUrl = "<a href=\"" + strEXTATOMURL + "/DocumentDetails/DisplayDocumentDetails?DocumentID=" + HttpUtility.UrlEncode(scrambleString) + "\">" + oDstransmittalDocumentRelatedDetails.Tables["DOC_DETAILS"].Rows[docItr]["DOC_NO"]+ "</a>";
                                oDstransmittalDocumentRelatedDetails.Tables["DOC_DETAILS"].Rows[docItr]["EXTERNAL_WEB_LINK"] = weblinkUrl.ToString();
                            }
                        }
                    }
                }
                #region  DEFAULT SUCCESS RETURN STATEMENT
                // Reached only when no exception occurred, whether or not the guard at the top let
                // any queries run.
                eReturnCode = Enums.ReturnCode.Successful;
                #endregion

            }
            #region Exception Handling...

            catch (Exception ex)
            {
                // Message 1 of the communication module is filled with the exception text and
                // added to moBaton.Messages as an error entry.
                if (oLstParams == null) oLstParams = new List<string>();

                oLstParams.Add(ex.Message);

                moBaton.Messages.Add(Msg.GetMessage(Enums.Modules.WRENCH_COMMUNICATION, 1, oLstParams,
                    (Int32)Enums.Messages.MessageTuning.ATTACH_AND_REPLACE_ALL),
                    "", (Int32)Enums.Events.EVENT_DATA_CONSTANT,
                    Convert.ToInt32(Enums.Events.EVENT_DATA_CONSTANT),
                    "", (Int32)Enums.EventLogTypes.ERROR_MSG);

            }

            #endregion
            finally
            {
                #region  Diagnosis Ends...  

                // Runs on both success and failure, so every START has a matching STOP.
                oDiagnostics.WrenchDiagnosis(Enums.DiagnosisTrigger.STOP);

                #endregion
                oDiagnostics = null;
                strParamsList = null;
                oLstResult = null;
                oDBManager = null;
                oCCryptography = null;
                oDsResults = null;
            }
            return eReturnCode;
        }
        /// <summary>
        /// Method to notify mails to Timesheets for aprovals for the respective approvers mail template.
        /// </summary>
        /// <param name="notificationObjectProperty">The notification object property.</param>
        /// <returns>Model of process response</returns>
        public ProcessResponse TimesheetApproversNotification(List<ObjectProperty> notificationObjectProperty)
        {
            #region Variables

            // Set by the mail send and update steps inside the loop but replaced with Successful
            // at the end of the try block. The method reports through moBaton.Messages, not
            // through this value.
            Enums.ReturnCode eReturnCode = Enums.ReturnCode.Failed;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            ProcessResponse objOutput = new ProcessResponse();
            CDBManager oDBManager = null;
            CTools oCTools = null;
            CMail oCMail = null;
            List<string> oLstResult = null;
            List<string> strParamsList = null;
            List<string> oLstGenericParams = null;
            DataSet oDs = null;
            DataSet oApproverNotifyDS = null;
            // Starts with no tables, so the first recipient that needs a mail loads the mail input
            // schema and later recipients reuse it.
            DataSet dsInputSchema = new DataSet();
            DataSet oRepDS = null;
            DataRow oRow = null;
            DataRow[] dtrApproverNotifyDrows = null;
            string strsql = string.Empty;
            string strSqlText = string.Empty;
            string strInternalAtomUrl = string.Empty;
            string strExternalAtomUrl = string.Empty;
            string strInternalMailAction = string.Empty;
            string strExternalMailAction = string.Empty;
            string strMailSubject = string.Empty;
            string strMailMessage = string.Empty;
            string strSetStatement = string.Empty;
            int iIsDisciplineBased = 0;
            int iApproverMailDuration = 0;
            int iApproverMailTemplateId = 0;
            // Every reminder goes to its approver as a TO recipient.
            int iMailMode = (int)Enums.Mail.Mode.TO;
            int iCount = 0;

            #endregion
            try
            {
                #region  Diagnosis Starts...  

                oDiagnostics.WrenchDiagnosis(Enums.DiagnosisTrigger.START);

                #endregion

                // Process id 1 matches the PROCESS_ID written into the mail input rows below.
                moBaton.Messages.ProcessId = 1;
                oCTools = new CTools(ref moBaton);
                oDBManager = new CDBManager(ref moBaton);
                oCMail = new CMail(ref moBaton);

                #region Build Query Select and get Notification Details...
                oLstResult = new List<string>();

                // One batch of three queries. Table 0 lists recipients in SENT_TO, table 1 holds
                // the approver mail settings and template, and table 2 (query 8 with this server
                // id) holds the server URLs.
                oLstResult.Add(SQLFmt.GetSQL(Enums.Modules.WRENCH_COMMUNICATION, 16));
                oLstResult.Add(SQLFmt.GetSQL(Enums.Modules.WRENCH_COMMUNICATION, 17));

                strParamsList = null;
                strParamsList = new List<string>();

                strParamsList.Add(moBaton.iServerId.ToString());
                oLstResult.Add(SQLFmt.GetSQL(Enums.Modules.WRENCH_COMMUNICATION, 8, strParamsList));

                oDs = oDBManager.GetData(oLstResult, false);
                #endregion

                #region LOAD MAIL Template AND EXECUTE
                // With no recipient rows nothing is sent, and the method still finishes as
                // completed.
                if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                {
                    #region LOAD DATA FROM TABLES

                    // Tables[1] and Tables[2] are indexed without a count check, so the batch must
                    // return all three result sets. Otherwise the catch block records an error.
                    if (oDs.Tables[1].Rows.Count > 0)
                    {
                        // TryParse leaves 0 when a setting is null or not numeric. The three
                        // values become parameters of query 18 for each recipient.
                        Int32.TryParse(oDs.Tables[1].Rows[0]["IS_DISCIPLINE_BASED_APPROVER"].ToString(), out iIsDisciplineBased);
                        Int32.TryParse(oDs.Tables[1].Rows[0]["APPROVER_MAIL_DURATION"].ToString(), out iApproverMailDuration);
                        Int32.TryParse(oDs.Tables[1].Rows[0]["APPROVER_MAIL_TEMPLATE_ID"].ToString(), out iApproverMailTemplateId);

                        // strSqlText carries the mail subject and strsql carries the mail body,
                        // despite their names.
                        strSqlText = oDs.Tables[1].Rows[0]["SUBJECT"].ToString();
                        strsql = oDs.Tables[1].Rows[0]["HEADER_MESSGE"].ToString();

                        if (oDs.Tables[2].Rows.Count > 0)
                        {
                            strInternalAtomUrl = oDs.Tables[2].Rows[0]["INTERNAL_ATOM_URL"].ToString();
                            strExternalAtomUrl = oDs.Tables[2].Rows[0]["EXTERNAL_ATOM_URL"].ToString();

                            if (!string.IsNullOrWhiteSpace(strInternalAtomUrl))
                            {
                                // A trailing slash is trimmed so the appended path never produces
                                // a double slash.
                                strInternalAtomUrl = strInternalAtomUrl.TrimEnd('/');
                                strInternalMailAction = "<a href=\"" + strInternalAtomUrl + "/Timesheet/TimesheetMainFromExternalMail" + "\">Internal URL</a>";
                            }
                            if (!string.IsNullOrWhiteSpace(strExternalAtomUrl))
                            {
                                strExternalAtomUrl = strExternalAtomUrl.TrimEnd('/');
                                strExternalMailAction = "<a href=\"" + strExternalAtomUrl + "/Timesheet/TimesheetMainFromExternalMail" + "\">External URL</a>";
                            }
                        }

                        // Default subject used when the template's subject is empty.
                        if (strSqlText.Length == 0)
                        {
                            strSqlText = "You have <<Count of pending items>> time logs pending for approval.";
                        }

                        // Default body used when the template's body is empty. It holds the same
                        // placeholders a stored template can use.
                        if (strsql.Length == 0)
                        {
                            strsql = "Greetings,\n\n";
                            strsql += "You have <<Count of pending items>> time logs pending for approval.\n You may access it clicking on the links below:\n";
                            strsql += "<<Internal URL>> \n";
                            strsql += "<<External URL>>";
                        }

                        // URL placeholders are filled once for all recipients. An unset server URL
                        // turns its placeholder into an empty string. The pending-count
                        // placeholder is left for the loop.
                        strsql = strsql.Replace("<<Internal URL>>", strInternalMailAction);
                        strsql = strsql.Replace("<<External URL>>", strExternalMailAction);

                        strSqlText = strSqlText.Replace("<<Internal URL>>", strInternalMailAction);
                        strSqlText = strSqlText.Replace("<<External URL>>", strExternalMailAction);
                    }


                    // A single timestamp for the whole run, so every row stamped in this call gets
                    // the same APPROVER_NOTIFIED_ON value.
                    string allDates = oCTools.GetDate(Enums.TimeAccuracy.TO_GRANULARITY_DATE_END,
                                                                          true, Enums.Utilities.CustomDateFormat.DATABASE_UTC);
                    for (int iRow = 0; iRow < oDs.Tables[0].Rows.Count; iRow++)
                    {
                        // The loop starts from the templates each time, so the count placeholder
                        // is still present for every recipient.
                        strMailSubject = strSqlText;
                        strMailMessage = strsql;
                        strParamsList = new List<string>();
                        oLstGenericParams = new List<string>();

                        // Query 18 takes the recipient, the mail duration and the discipline flag,
                        // in that order.
                        oLstGenericParams.Add(oDs.Tables[0].Rows[iRow]["SENT_TO"].ToString());
                        oLstGenericParams.Add(iApproverMailDuration.ToString());
                        oLstGenericParams.Add(iIsDisciplineBased.ToString());
                        strParamsList.Add(SQLFmt.GetSQL(Enums.Modules.WRENCH_COMMUNICATION, 18, oLstGenericParams));

                        oApproverNotifyDS = oDBManager.GetData(strParamsList, false);

                        // A recipient is mailed only when at least one of the returned rows has
                        // not yet been notified.
                        if (oApproverNotifyDS != null && oApproverNotifyDS.Tables.Count > 0 &&
                        oApproverNotifyDS.Tables[0].Rows.Count > 0 &&
                        oApproverNotifyDS.Tables[0].Select("APPROVER_NOTIFIED_ON IS NULL").Length > 0)
                        {
                            // The count in the mail covers all returned rows, not only the
                            // unnotified ones. With 5 rows of which 2 have no
                            // APPROVER_NOTIFIED_ON, the mail says 5 and only those 2 rows are
                            // stamped afterwards.
                            iCount = oApproverNotifyDS.Tables[0].Rows.Count;

                            // These unnotified rows are the only ones that are stamped after the
                            // mail goes out.
                            dtrApproverNotifyDrows = oApproverNotifyDS.Tables[0].Select("APPROVER_NOTIFIED_ON IS NULL");

                            // From here strParamsList holds the update statements instead of query
                            // parameters.
                            strParamsList = new List<string>();

                            if (dtrApproverNotifyDrows != null && dtrApproverNotifyDrows.Length > 0)
                            {
                                oRepDS = new DataSet();
                                strParamsList = new List<string>();

                                // The stamp value is wrapped in a parameter DataSet so that
                                // GetSetStatement can build the SET clause, adjusted with the
                                // client time zone.
                                SQLFmt.MakeParm(ref oRepDS, "APPROVER_NOTIFIED_ON", Enums.DBManager.DataTypes.DATE, allDates.ToString(), Enums.DBManager.DBOperators.EQUALS);

                                strSetStatement = SQLFmt.GetSetStatement(moBaton.clientTimeZone, oRepDS);

                                // One RADAR query 1007 is queued for each unnotified row. Each
                                // combines the shared SET clause with that row's ID.
                                for (int i = 0; i < dtrApproverNotifyDrows.Length; i++)
                                {
                                    oLstGenericParams = null;
                                    oLstGenericParams = new List<string>();


                                    oLstGenericParams.Add(strSetStatement);
                                    oLstGenericParams.Add(dtrApproverNotifyDrows[i]["ID"].ToString());

                                    strParamsList.Add(SQLFmt.GetSQL(Enums.Modules.RADAR, 1007, oLstGenericParams));
                                }
                            }

                            // Later recipients clear the rows left by the previous mail so they
                            // are not sent again.
                            if (dsInputSchema != null && dsInputSchema.Tables.Count > 0 &&
                                                             dsInputSchema.Tables["INPUT_MAIN"] != null &&
                                                             dsInputSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"] != null &&
                                                             dsInputSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"] != null)
                            {
                                dsInputSchema.Tables["INPUT_MAIN"].Rows.Clear();
                                dsInputSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Clear();
                                dsInputSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Clear();
                            }
                            else
                            {
                                // First use: the schema for the SEND operation is loaded into a
                                // new DataSet.
                                dsInputSchema = new DataSet();

                                oCMail.GetInputSchema(Enums.Mail.Operations.SEND, ref dsInputSchema);
                            }
                            // The pending count is placed into this recipient's copies of the
                            // subject and body.
                            strMailSubject = strMailSubject.Replace("<<Count of pending items>>", iCount.ToString());
                            strMailMessage = strMailMessage.Replace("<<Count of pending items>>", iCount.ToString());
                            oRow = dsInputSchema.Tables["INPUT_MAIN"].NewRow();
                            oRow["PROCESS_ID"] = 1;
                            oRow["SUBJECT"] = strMailSubject;
                            oRow["MESSAGE"] = strMailMessage;
                            // OBJECT_ID is given the pending count, not a database id.
                            oRow["OBJECT_ID"] = iCount;
                            oRow["OBJECT_TYPE"] = (Int32)Enums.ObjectTypes.RADAR_TIMESHEET;
                            oRow["PRIORITY"] = (Int32)Enums.Mail.Duration.IMMEDIATE;
                            oRow["OPERATION_ID"] = (Int32)Enums.Operations.SEND;
                            oRow["EXT_MAIL_TYPE"] = (int)Enums.ExtOutMailTypes.NOTIFICATION_MAIL;
                            dsInputSchema.Tables["INPUT_MAIN"].Rows.Add(oRow);
                            dsInputSchema.AcceptChanges();

                            // A single internal recipient row addressed to the SENT_TO login name.
                            // No external recipients are added.
                            oRow = dsInputSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                            oRow["PROCESS_ID"] = 1;
                            oRow["LOGIN_NAME"] = oDs.Tables[0].Rows[iRow]["SENT_TO"].ToString();
                            oRow["MAIL_MODE"] = iMailMode;
                            dsInputSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oRow);
                            dsInputSchema.AcceptChanges();

                            // The mail goes out before any row is stamped. If sending fails, the
                            // rows stay unnotified and this recipient is picked up again on a
                            // later run.
                            eReturnCode = oCMail.MailOperations(Enums.Mail.Operations.SEND, ref dsInputSchema, true);

                            if (eReturnCode != Enums.ReturnCode.Failed)
                            {
                                // Stamp rows only when the mail produced a result and update
                                // statements were queued. A Successful ExecuteSQL is what marks
                                // this recipient done.
                                if ((eReturnCode != Enums.ReturnCode.NoResult) && (strParamsList != null) && (strParamsList.Count > 0)
                                    && (oDBManager.ExecuteSQL(strParamsList) == Enums.ReturnCode.Successful))
                                {
                                    eReturnCode = Enums.ReturnCode.Successful;

                                }
                            }

                        }
                    }

                    #endregion
                }
                #endregion
                // Marked completed once all recipients have been processed, even if some mails or
                // updates did not succeed.
                moBaton.Messages.ProcessStatus = (int)Enums.ProcessStatus.COMPLETED;
                eReturnCode = Enums.ReturnCode.Successful;
            }
            #region Exception Handling...

            catch (Exception ex)
            {
                // The raw exception text is recorded and the process status flags the error.
                moBaton.Messages.Add(ex.Message);
                moBaton.Messages.ProcessStatus = (int)Enums.ProcessStatus.ERROR_ENCOUNTERED;
            }

            #endregion
            finally
            {
                #region  Diagnosis Ends...  

                oDiagnostics.WrenchDiagnosis(Enums.DiagnosisTrigger.STOP);

                #endregion
                oCTools = null;
                oDBManager = null;
                oCMail = null;
                oLstResult = null;
                strParamsList = null;
                oDiagnostics = null;

            }
            // Returns the ProcessResponse created at the start. Outcome and errors are reported
            // through moBaton.Messages.
            return objOutput;
        }
        public Enums.ReturnCode ValidateManagePushNotificationRegister(DataContract.Notifications.PushNotificationRegister oPushNotificationRegister)
        {
            // Stays Failed for every early return, and each return still runs the finally block.
            Enums.ReturnCode oReturnCode = Enums.ReturnCode.Failed;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<string> strParamsList = null;
            DataSet oInputDs = new DataSet();
            CDBManager oDBManager = null;
            CUtility oCUtility = null;
            try
            {
                #region  Diagnosis Starts...  
                oDiagnostics.WrenchDiagnosis(Enums.DiagnosisTrigger.START);
                #endregion
                oDBManager = new CDBManager(ref moBaton);
                oCUtility = new CUtility(ref moBaton);

                // Only CREATE is checked. DELETE, other operation ids and a null register skip the
                // switch and return Successful.
                switch (oPushNotificationRegister?.OPERATION_ID)
                {
                    case (int)Enums.Operations.CREATE:
                        oInputDs = new DataSet();

                        SQLFmt.MakeParm(ref oInputDs, "USER_ID", Enums.DBManager.DataTypes.INT, oPushNotificationRegister.USER_ID.ToString(), Enums.DBManager.DBOperators.EQUALS);

                        // The user id must match at least one USER_MSTR row before anything is
                        // registered to it.
                        if (oDBManager.GetRowCount("USER_MSTR", "USER_ID", oInputDs) < 1)
                        {
                            // Adds the invalid-user configuration message as an error before
                            // returning Failed.
                            moBaton.Messages.Add(Msg.GetMessage(Enums.Modules.CONFIG,
                             (int)Wrench_Utilities.CATempConfigurationConstants.mecInvalidUserId, null,
                             (int)Enums.Messages.MessageTuning.UNCHANGED),
                             "", (Int32)Enums.Events.EVENT_DATA_CONSTANT,
                             Convert.ToInt32(Enums.Events.EVENT_DATA_CONSTANT),
                             "", Convert.ToInt32(Enums.EventLogTypes.ERROR_MSG));
                            return oReturnCode;

                        }

                        // A user id that exists in USER_MSTR must also pass IsValidUser. This
                        // check adds no message of its own here.
                        if (!oCUtility.IsValidUser(Convert.ToInt32(oPushNotificationRegister.USER_ID.ToString()))) return oReturnCode;

                        break;
                }

                #region  DEFAULT SUCCESS RETURN STATEMENT
                oReturnCode = Enums.ReturnCode.Successful;
                #endregion
            }
            #region Exception Handling...
            catch (Exception ex)
            {
                // Exceptions are logged with message 1 of the communication module and the method
                // returns Failed.
                if (strParamsList == null)
                    strParamsList = new List<string>();

                strParamsList.Add(ex.Message);

                moBaton.Messages.Add(Msg.GetMessage(Enums.Modules.WRENCH_COMMUNICATION, 1, strParamsList,
                    (Int32)Enums.Messages.MessageTuning.UNCHANGED),
                    "", (Int32)Enums.Events.EVENT_DATA_CONSTANT,
                    Convert.ToInt32(Enums.Events.EVENT_DATA_CONSTANT),
                    "", (Int32)Enums.EventLogTypes.ERROR_MSG);
            }
            #endregion
            finally
            {
                #region  Diagnosis Ends...  
                oDiagnostics.WrenchDiagnosis(Enums.DiagnosisTrigger.STOP);
                #endregion
                oDiagnostics = null;
                oDBManager = null;
                strParamsList = null;
                oInputDs = null;
                oCUtility = null;
            }
            return oReturnCode;
        }
        /// <summary>
        /// Manages the user push notification register.
        /// </summary>
        /// <param name="oPushNotificationRegister">The o push notification register.</param>
        /// <returns></returns>
        public Enums.ReturnCode ManagePushNotificationRegister(DataContract.Notifications.PushNotificationRegister oPushNotificationRegister)
        {
            // Becomes Successful only after the queued SQL runs successfully.
            Enums.ReturnCode eReturnCode = Enums.ReturnCode.Failed;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<string> strParamsList = null;
            DataSet oInputDs = new DataSet();
            CDBManager oDBManager = null;
            int iIdentities = -1;
            List<string> oLstResult = null;
            CUtility oCUtility = null;
            List<string> strCommonParamsList = null;
            try
            {
                #region  Diagnosis Starts...  
                oDiagnostics.WrenchDiagnosis(Enums.DiagnosisTrigger.START);
                #endregion
                // Validation runs first, so an invalid CREATE changes nothing.
                oDBManager = new CDBManager(ref moBaton);

                // A null register passes validation but matches no case below, leaves the list
                // empty and returns Failed.
                if (ValidateManagePushNotificationRegister(oPushNotificationRegister) == Enums.ReturnCode.Failed)
                    return eReturnCode;

                oLstResult = new List<string>();
                oCUtility = new CUtility(ref moBaton);
                switch (oPushNotificationRegister?.OPERATION_ID)
                {
                    case (int)Enums.Operations.CREATE:
                        // CREATE queues the same token statement (query 2017) that DELETE uses,
                        // ahead of the insert. The two statements run together in the one
                        // ExecuteSQL call.
                        strCommonParamsList = new List<string>();
                        strCommonParamsList.Add(oPushNotificationRegister.REGISTRATION_TOKEN.ToString());
                        oLstResult.Add(SQLFmt.GetSQL(Enums.Modules.WRENCH_COMMUNICATION, 2017, strCommonParamsList));

                        // Reserves one new id for the register row. That id is written back to the
                        // caller only if the batch succeeds.
                        iIdentities = oCUtility.GetNextId(Enums.Utilities.Identifiers.PUSH_NOTIFICATION_REGISTER, 1);
                        oInputDs = new DataSet();

                        // These parameters name the columns and values of the new row. GetSQL
                        // builds the insert for the PUSH_NOTIFICATION_REGISTER table from them.
                        SQLFmt.MakeParm(ref oInputDs, "PUSH_NOTIFICATION_REGISTER_ID", Enums.DBManager.DataTypes.INT, iIdentities.ToString(), Enums.DBManager.DBOperators.EQUALS);
                        SQLFmt.MakeParm(ref oInputDs, "REGISTRATION_TOKEN", Enums.DBManager.DataTypes.STRING, oPushNotificationRegister.REGISTRATION_TOKEN, Enums.DBManager.DBOperators.EQUALS);
                        SQLFmt.MakeParm(ref oInputDs, "USER_ID", Enums.DBManager.DataTypes.INT, oPushNotificationRegister.USER_ID.ToString(), Enums.DBManager.DBOperators.EQUALS);

                        oLstResult.Add(SQLFmt.GetSQL("PUSH_NOTIFICATION_REGISTER", oInputDs));
                        break;
                    // DELETE runs only the token statement.
                    case (int)Enums.Operations.DELETE:
                        strCommonParamsList = new List<string>();
                        strCommonParamsList.Add(oPushNotificationRegister.REGISTRATION_TOKEN.ToString());
                        oLstResult.Add(SQLFmt.GetSQL(Enums.Modules.WRENCH_COMMUNICATION, 2017, strCommonParamsList));
                        break;
                }

                // An operation id other than CREATE or DELETE queues nothing, so the result stays
                // Failed.
                if (oLstResult.Count > 0 && oDBManager.ExecuteSQL(oLstResult) == Enums.ReturnCode.Successful)
                {
                    switch (oPushNotificationRegister?.OPERATION_ID)
                    {
                        case (int)Enums.Operations.CREATE:
                            // Gives the caller the id of the row that was just inserted.
                            oPushNotificationRegister.PUSH_NOTIFICATION_REGISTER_ID = iIdentities;
                            break;
                    }

                    #region  DEFAULT SUCCESS RETURN STATEMENT
                    eReturnCode = Enums.ReturnCode.Successful;
                    #endregion
                }
            }
            #region Exception Handling...
            catch (Exception ex)
            {
                // Any exception, including a null token, is logged with message 1 of the
                // communication module and leaves the result Failed.
                if (strParamsList == null)
                    strParamsList = new List<string>();

                strParamsList.Add(ex.Message);

                moBaton.Messages.Add(Msg.GetMessage(Enums.Modules.WRENCH_COMMUNICATION, 1, strParamsList,
                    (Int32)Enums.Messages.MessageTuning.UNCHANGED),
                    "", (Int32)Enums.Events.EVENT_DATA_CONSTANT,
                    Convert.ToInt32(Enums.Events.EVENT_DATA_CONSTANT),
                    "", (Int32)Enums.EventLogTypes.ERROR_MSG);
            }
            #endregion
            finally
            {
                #region  Diagnosis Ends...  
                oDiagnostics.WrenchDiagnosis(Enums.DiagnosisTrigger.STOP);
                #endregion
                oDiagnostics = null;
                oDBManager = null;
                strParamsList = null;
                oInputDs = null;
                oCUtility = null;
                oLstResult = null;
                strCommonParamsList = null;
            }
            return eReturnCode;
        }

        public Enums.ReturnCode SendMobileNotification(DataContract.Notifications.IOTNotification iotNotification)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<string> strParamsList = null;
            Enums.ReturnCode eReturnCode = Enums.ReturnCode.Failed;
            DataContract.Notifications.FireBaseRequest oFireBaseRequest = null;
            DataContract.Notifications.notification oFirebaseNotification = null;
            DataContract.Notifications.data oFirebaseData = null;
            // The API manager is set up for the external endpoint configured for Firebase
            // notifications. The request URL below is relative to that endpoint.
            CWebAPIManager webAPIManager = new CWebAPIManager((int)Enums.ExternalApi.FIREBASE_NOTIFICATION, ref moBaton);
            try
            {
                #region  Diagnosis Starts...  
                oDiagnostics.WrenchDiagnosis(Enums.DiagnosisTrigger.START);
                #endregion

                // The display part of the push: body, priority, title and subtitle are copied
                // straight from the request.
                oFirebaseNotification = new DataContract.Notifications.notification();
                oFirebaseNotification.body = iotNotification.BODY;
                oFirebaseNotification.priority = iotNotification.PRIORITY;
                oFirebaseNotification.title = iotNotification.TITLE;
                oFirebaseNotification.subtitle = iotNotification.SUB_TITLE;
                // The sound is always "default", whatever the request holds.
                oFirebaseNotification.sound = "default";
                oFirebaseNotification.notificationtype = iotNotification.NOTIFICATION_TYPE;

                // The data part carries the mail and object identifiers and the target user ids,
                // alongside the display fields.
                oFirebaseData = new DataContract.Notifications.data();
                oFirebaseData.MailId = iotNotification.MAIL_ID;
                oFirebaseData.MailOperationId = iotNotification.MAIL_OPERATION_ID;
                oFirebaseData.ObjectId = iotNotification.OBJECT_ID;
                oFirebaseData.ObjectType = iotNotification.OBJECT_TYPE;
                oFirebaseData.UserIds = iotNotification.USER_IDS;

                // registration_ids takes the request's REGISTRATION_TOKEN value as it is, so that
                // value decides which devices receive the push.
                oFireBaseRequest = new DataContract.Notifications.FireBaseRequest
                {
                    registration_ids = iotNotification.REGISTRATION_TOKEN,
                    notification = oFirebaseNotification,
                    data = oFirebaseData,
                };

                string url = "fcm/send";
                // Posts the request to "fcm/send" on the configured endpoint and reads the reply
                // as a ProcessResponse.
                ProcessResponse processResponse = webAPIManager.PostExternal<DataContract.Notifications.FireBaseRequest, ProcessResponse>(url, oFireBaseRequest);

                if (processResponse != null && processResponse.ProcessDetails.Count > 0)
                {
                    var processDetails = processResponse.ProcessDetails[0].ProcessStatus;
                }

                #region  DEFAULT SUCCESS RETURN STATEMENT
                // Set whenever the post completes without an exception. The status in the reply
                // does not change this result.
                eReturnCode = Enums.ReturnCode.Successful;
                #endregion
            }
            #region Exception Handling...
            catch (Exception ex)
            {
                // A null notification or a failed post ends here. The error is logged with message
                // 1 of the communication module and the method returns Failed.
                if (strParamsList == null)
                    strParamsList = new List<string>();

                strParamsList.Add(ex.Message);

                moBaton.Messages.Add(Msg.GetMessage(Enums.Modules.WRENCH_COMMUNICATION, 1, strParamsList,
                    (Int32)Enums.Messages.MessageTuning.UNCHANGED),
                    "", (Int32)Enums.Events.EVENT_DATA_CONSTANT,
                    Convert.ToInt32(Enums.Events.EVENT_DATA_CONSTANT),
                    "", (Int32)Enums.EventLogTypes.ERROR_MSG);
            }
            #endregion
            finally
            {
                #region  Diagnosis Ends...  
                oDiagnostics.WrenchDiagnosis(Enums.DiagnosisTrigger.STOP);
                #endregion
                oDiagnostics = null;
                strParamsList = null;
            }
            return eReturnCode;
        }
    }
}
