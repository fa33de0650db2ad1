/*
 * UpdatePrequalificationDetails checks the input and reads the stored prequalification's status
 * and reference number. It then queues SQL statements in loUpdateSQLs: a header update, statements
 * for each detail marked Update, and a rebuilt row for each detail marked Remove. All queued
 * statements run together through one ExecuteSQL call. When the stored status is UnderReview,
 * vendor notice mails are framed before that call and cancellation mails after it, and all of them
 * are sent on a background task only if the statements succeed.
 * ValidateRemovePrequalificationDetails defaults the header operation to Remove, validates the
 * header, and requires Edit security on the prequalification.
 */
using Wrench_Shared;
using Wrench_DataContract;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Data;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using Wrench_DataContract.Mail;
using Wrench_DataContract.Utilities;
using Wrench_DataContract.VendorManagement;
using static Wrench_Shared.CEnumerator;
using SQL = Wrench_DataContract.Utilities.SQL;

namespace PelvaNix
{
    public partial class CVendorManagement
    {
        /// <summary>
        /// Update prequalification Details
        /// </summary>
        /// <returns>ReturnCode</returns>
        public Wrench_Shared.CEnumerator.ReturnCode UpdatePrequalificationDetails(VendorPrequalificationInfo oUpdateVendorPrequalificationInfo)
        {
            // Stays Failure until every queued statement runs successfully, so each early return
            // and the catch block report Failure.
            ReturnCode eReturn = ReturnCode.Failure;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> loParm = null;
            List<string> loMsgParm = null;
            List<string> loUpdateSQLs = null;
            CTools oTools = null;
            // Filled from the ORDER_ID column of the stored row; nothing below reads it after
            // that.
            int lSubmissionDueBefore = -1;
            DataSet loParm1 = null;
            List<string> loParm2 = null;
            List<SQL> loSQLs = null;
            string sVendorPrequalificationSql = string.Empty;
            DataSet oDsVendorPrequalificationDetails = null;
            int lPrequalificationId = -1;
            int lPrequalificationStatus = -1;
            string sPrequalificationRefNo = string.Empty;
            string sSetStatementForPredHeader= string.Empty;
            List<VendorPrequalificationDetail> loExistingApplicableVendorPrequalificationDetails = null;
            List<VendorPrequalificationDetail> loRemovedApplicableVendorPrequalificationDetails = null;
            MailRequest oMailRequest = null;
            DataSet oDsMailDetails = null;
            CMail oMailThread = null;
            // Mail sequence counter shared by both mail batches, so PROCESS_ID values never repeat
            // across them: with two Update details and one Remove detail, the notices get 1 and 2
            // and the cancellation gets 3.
            int lCountMail = 1;

            try
            {
                #region Section 0 : Initialization

                // Opens a diagnostic stage; the finally block closes it with Stage_End on every
                // exit path, including early returns.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stage);
                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                #endregion

                #region Section 1 : Validate input 

                if (oUpdateVendorPrequalificationInfo == null)
                {
                    // A null request adds message 2 and stops before any database work.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.VendorPrequalification, 2, null, 1), string.Empty, -1, -1, string.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, ReturnCode.Failure, null);
                    return eReturn;
                }
                // The update validator is expected to add its own messages, so nothing is added
                // here on Failure.
                if (ValidateUpdatePrequalificationDetails(oUpdateVendorPrequalificationInfo) == ReturnCode.Failure)
                    return eReturn;

                #endregion

                #region Section 2: Get prequalification details
                loParm = new List<string>();
                // The prequalification id is the only parameter of lookup query 27.
                loParm.Add(oUpdateVendorPrequalificationInfo.vendorPrequalificationHeader.PREQUALIFICATION_ID.ToString());
                sVendorPrequalificationSql = CSQLManager.GetSQL(Modules.VendorPrequalification, 27);
                loSQLs = new List<SQL>();
                loSQLs.Add(new SQL { Query = sVendorPrequalificationSql, Parameter = loParm }); ;

                oDsVendorPrequalificationDetails = new DataSet();
                oDsVendorPrequalificationDetails = oDBManager.GetData(loSQLs, false);
                // A null DataSet, no tables or no rows all count as "not found": message 65 is
                // added and nothing is changed.
                if (oDsVendorPrequalificationDetails == null || oDsVendorPrequalificationDetails.Tables.Count < 1 || oDsVendorPrequalificationDetails.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.VendorPrequalification, 65, null, 1), string.Empty, -1, -1, string.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, ReturnCode.Failure, null);
                    return eReturn;
                }
                int.TryParse((oDsVendorPrequalificationDetails.Tables[0].Rows[0]["ORDER_ID"]).ToString(),out lSubmissionDueBefore);
                // int.TryParse sets its output to 0 when the value cannot be parsed, so an
                // unreadable STATUS becomes 0 and matches neither Initiated nor UnderReview below.
                int.TryParse((oDsVendorPrequalificationDetails.Tables[0].Rows[0]["STATUS"]).ToString(), out lPrequalificationStatus);
                // Read from the stored row rather than the request, so the log text uses the
                // reference number as it was before this update.
                sPrequalificationRefNo =  oDsVendorPrequalificationDetails.Tables[0].Rows[0]["PREQUALIFICATION_REF_NO"].ToString();
                #endregion

                #region Section 3: Update vendor prequalification 

                loUpdateSQLs = new List<string>();
                // The header is only rewritten when the stored status is not UnderReview; for an
                // UnderReview prequalification, header fields in the request are ignored and only
                // detail changes apply.
                if (lPrequalificationStatus != (int)CEnumerator.VendorManagement.VendorPrequalificationStatus.UnderReview)
                {                  
                    loParm1 = new DataSet();
                    // Each header field becomes a SET parameter only when the request supplies it,
                    // so fields left null keep their stored values.
                    if (oUpdateVendorPrequalificationInfo.vendorPrequalificationHeader.PREQUALIFICATION_REF_NO != null)
                    {
                        CSQLManager.MakeParm(ref loParm1, CSQLManager.Parameter.PREQUALIFICATION_REF_NO, DBManager.DataTypes.Varchar, oUpdateVendorPrequalificationInfo.vendorPrequalificationHeader.PREQUALIFICATION_REF_NO.ToString(), CEnumerator.DBManager.DBOperators.Update);
                    }

                    if (oUpdateVendorPrequalificationInfo.vendorPrequalificationHeader.PREQUALIFICATION_DESCR != null)
                    {
                        CSQLManager.MakeParm(ref loParm1, CSQLManager.Parameter.PREQUALIFICATION_DESCR, DBManager.DataTypes.Varchar, oUpdateVendorPrequalificationInfo.vendorPrequalificationHeader.PREQUALIFICATION_DESCR.ToString(), CEnumerator.DBManager.DBOperators.Update);
                    }

                    if (oUpdateVendorPrequalificationInfo.vendorPrequalificationHeader.TEMPLATE_ID.HasValue)
                    {
                        CSQLManager.MakeParm(ref loParm1, CSQLManager.Parameter.TEMPLATE_ID, DBManager.DataTypes.Numeric, oUpdateVendorPrequalificationInfo.vendorPrequalificationHeader.TEMPLATE_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Update);
                    }

                    if (oUpdateVendorPrequalificationInfo.vendorPrequalificationHeader.SUBMISSION_DUE_DATE != null)
                    {
                        CSQLManager.MakeParm(ref loParm1, CSQLManager.Parameter.SUBMISSION_DUE_DATE, DBManager.DataTypes.TimeStamp, oUpdateVendorPrequalificationInfo.vendorPrequalificationHeader.SUBMISSION_DUE_DATE.Value.ToString(), CEnumerator.DBManager.DBOperators.Update);
                    }

                    // The editor and a millisecond-precision timestamp are always added, so the
                    // SET clause is never empty even when no header field is supplied.
                    CSQLManager.MakeParm(ref loParm1, CSQLManager.Parameter.LAST_EDITED_BY, DBManager.DataTypes.Numeric, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Update);
                    CSQLManager.MakeParm(ref loParm1, CSQLManager.Parameter.LAST_EDITED_ON, DBManager.DataTypes.TimeStamp, oTools.GetDate(CEnumerator.TimeAccuracy.Millisecond), CEnumerator.DBManager.DBOperators.Update);

                    // The SET clause is built from the collected parameters using the client's
                    // time zone, which applies to the TimeStamp values.
                    sSetStatementForPredHeader = CSQLManager.GetSetStatement(moBaton.clientTimeZone, loParm1);
                   
                    loParm2 = new List<string>();
                   
                    loParm2.Add(sSetStatementForPredHeader);
                    loParm2.Add(oUpdateVendorPrequalificationInfo.vendorPrequalificationHeader.PREQUALIFICATION_ID.ToString());
                    // Statement 1001 receives the SET clause and the prequalification id, in that
                    // order.
                    loUpdateSQLs.Add(CSQLManager.GetSQL(Modules.VendorPrequalification, 1001, loParm2));
                }
                #endregion

                #region Section 4 : Get existing applicable vendor_pqualification details and update vendors based on status
                // Details are optional; without them only the header statement, if any, is queued.
                if (oUpdateVendorPrequalificationInfo.vendorPrequalificationDetails != null && oUpdateVendorPrequalificationInfo.vendorPrequalificationDetails.Count > 0)
                {
                    // The filter keeps only details whose OPERATION_ID equals the Update
                    // operation; details with any other operation value are skipped here.
                    loExistingApplicableVendorPrequalificationDetails = oUpdateVendorPrequalificationInfo.vendorPrequalificationDetails.Where(x => x.OPERATION_ID == (int)CEnumerator.VendorManagement.VendorPrequalificationOperations.Update).ToList();
                    if (loExistingApplicableVendorPrequalificationDetails != null && loExistingApplicableVendorPrequalificationDetails.Count > 0)
                    {
                        for (int i = 0; i < loExistingApplicableVendorPrequalificationDetails.Count; i++)
                        {                          
                            // One parameter list holding the detail id is shared by all four
                            // statements for that detail.
                            loParm2 = new List<string>();
                            loParm2.Add(loExistingApplicableVendorPrequalificationDetails[i].PREQUALIFICATION_DTL_ID.ToString());
                            // Four statements are queued per detail in a fixed order, 2017, 2014,
                            // 2013, then 2008, so three Update details add twelve statements.
                            loUpdateSQLs.Add(CSQLManager.GetSQL(Modules.VendorPrequalification, 2017, loParm2));

                            loUpdateSQLs.Add(CSQLManager.GetSQL(Modules.VendorPrequalification, 2014, loParm2));

                            loUpdateSQLs.Add(CSQLManager.GetSQL(Modules.VendorPrequalification, 2013, loParm2));

                            loUpdateSQLs.Add(CSQLManager.GetSQL(Modules.VendorPrequalification, 2008, loParm2));
                        }
                    }

                    // Remove details are handled separately and their ids are rewritten below, so
                    // the cancellation mails later refer to the new ids.
                    loRemovedApplicableVendorPrequalificationDetails = oUpdateVendorPrequalificationInfo.vendorPrequalificationDetails.Where(x => x.OPERATION_ID == (int)CEnumerator.VendorManagement.VendorPrequalificationOperations.Remove).ToList();

                    if (loRemovedApplicableVendorPrequalificationDetails != null && loRemovedApplicableVendorPrequalificationDetails.Count > 0)
                    {
                        for (int i = 0; i < loRemovedApplicableVendorPrequalificationDetails.Count; i++)
                        {                          
                            // Each removed detail draws a fresh PREQUALIFICATION_DTL_ID from the
                            // id sequence instead of reusing the id it arrived with.
                            lPrequalificationId = GetNextId(Wrench_Shared.CEnumerator.VendorManagement.Identifiers.PREQUALIFICATION_DTL_ID);
                            loParm1 = new DataSet();
                            CSQLManager.MakeParm(ref loParm1, CSQLManager.Parameter.PREQUALIFICATION_DTL_ID, DBManager.DataTypes.Numeric, lPrequalificationId.ToString(), CEnumerator.DBManager.DBOperators.Update);
                            CSQLManager.MakeParm(ref loParm1, CSQLManager.Parameter.PREQUALIFICATION_ID, DBManager.DataTypes.Numeric, oUpdateVendorPrequalificationInfo.vendorPrequalificationHeader.PREQUALIFICATION_ID.ToString(), CEnumerator.DBManager.DBOperators.Update);
                            // VENDOR_ID.Value throws when the vendor id is missing; the catch
                            // block then reports message 1 and nothing is executed.
                            CSQLManager.MakeParm(ref loParm1, CSQLManager.Parameter.VENDOR_ID, DBManager.DataTypes.Numeric, loRemovedApplicableVendorPrequalificationDetails[i].VENDOR_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Update);
                            // The STATUS value depends on the stored header status: Initiated uses
                            // the Removed operation value, UnderReview uses the Removed detail
                            // status, and any other status adds no STATUS parameter.
                            if (lPrequalificationStatus == (int)Wrench_Shared.CEnumerator.VendorManagement.VendorPrequalificationStatus.Initiated)
                            {
                                CSQLManager.MakeParm(ref loParm1, CSQLManager.Parameter.STATUS, DBManager.DataTypes.Numeric, ((int)Wrench_Shared.CEnumerator.VendorManagement.VendorPrequalificationOperations.Removed).ToString(), CEnumerator.DBManager.DBOperators.Update);
                            }
                            else if (lPrequalificationStatus == (int)CEnumerator.VendorManagement.VendorPrequalificationStatus.UnderReview)
                            {
                                CSQLManager.MakeParm(ref loParm1, CSQLManager.Parameter.STATUS, DBManager.DataTypes.Numeric, ((int)Wrench_Shared.CEnumerator.VendorManagement.VendorPrequalificationStatusDetail.Removed).ToString(), CEnumerator.DBManager.DBOperators.Update);

                            }

                            CSQLManager.MakeParm(ref loParm1, CSQLManager.Parameter.LAST_EDITED_BY, DBManager.DataTypes.Numeric, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Update);
                            CSQLManager.MakeParm(ref loParm1, CSQLManager.Parameter.LAST_EDITED_ON, DBManager.DataTypes.TimeStamp, oTools.GetDate(CEnumerator.TimeAccuracy.Millisecond), CEnumerator.DBManager.DBOperators.Update);

                            // The statement is generated from the table name and the parameter set
                            // instead of from a numbered query.
                            loUpdateSQLs.Add(CSQLManager.GetSQL("VENDOR_PREQUALIFICATION_DTL", loParm1));

                            // Writing the new id back into the request item is what lets the
                            // cancellation mail in Section 6 address the row built here.
                            loRemovedApplicableVendorPrequalificationDetails[i].PREQUALIFICATION_DTL_ID = lPrequalificationId;
                        }
                    }
                }
                #endregion

                #region Section 5: Prepare Mail 
                // Mail is only prepared for UnderReview prequalifications; in any other status the
                // statements run and no mail is framed or sent.
                if (lPrequalificationStatus == (int)Wrench_Shared.CEnumerator.VendorManagement.VendorPrequalificationStatus.UnderReview)
                {
                    oMailRequest = new MailRequest();
                    oMailRequest.mailList = new List<MailList>();
                    // Created only inside this branch, so oMailThread is set only when the status
                    // is UnderReview, which is also the only case in which Section 6 uses it.
                    oMailThread = new CMail(ref moBaton);
                    oDsMailDetails = new DataSet();
                    // Vendor notices are framed for the Update details before the statements run;
                    // the framed data sits in oDsMailDetails and is sent only after the statements
                    // succeed.
                    if (loExistingApplicableVendorPrequalificationDetails != null && loExistingApplicableVendorPrequalificationDetails.Count > 0)
                    {
                        for (int i = 0; i < loExistingApplicableVendorPrequalificationDetails.Count; i++)
                        {
                            MailList orMailList = new MailList();
                            orMailList.PROCESS_ID = lCountMail;
                            orMailList.mailHeader = new MailHeader();
                            // The mail object is the detail id; Convert.ToInt32 throws on a value
                            // outside the int range, which ends in the catch block.
                            orMailList.mailHeader.OBJECT_ID = new List<int>() { Convert.ToInt32(loExistingApplicableVendorPrequalificationDetails[i].PREQUALIFICATION_DTL_ID) };
                            orMailList.mailHeader.OPERATION_ID = (int)CEnumerator.Mail.Operations.ProcessVendorPrequalification;
                            orMailList.mailHeader.SUB_OPERATION_ID = (int)CEnumerator.VendorManagement.VendorPrequalificationMailType.VendorNotice;
                            orMailList.mailHeader.EXT_MAIL_TYPE = (int)CEnumerator.Mail.ExtMailTypes.Content;
                            orMailList.mailHeader.CONTENT_TYPE = (int)Wrench_Shared.CEnumerator.Mail.ContentTypes.HTML;
                            oMailRequest.mailList.Add(orMailList);
                            lCountMail = lCountMail + 1;
                        }
                        // Framing fills oDsMailDetails by reference; the cancellation batch below
                        // frames into the same DataSet.
                        oMailThread.FrameMailStructure(oMailRequest,ref oDsMailDetails);
                    }


                }
                #endregion

                #region Section 6: Create SQL transaction
                // When nothing was queued, for example an UnderReview prequalification with no
                // detail changes, nothing runs and the method returns Failure without adding a
                // message.
                if (loUpdateSQLs.Count > 0)
                {
                    // If execution fails, no mail is sent and nothing is logged, even when notices
                    // were already framed above.
                    if (oDBManager.ExecuteSQL(loUpdateSQLs) == ReturnCode.Success)
                    {
                        if (lPrequalificationStatus == (int)CEnumerator.VendorManagement.VendorPrequalificationStatus.UnderReview)
                        {
                            // A new request holds the cancellation mails, while lCountMail keeps
                            // counting from where the notices stopped.
                            oMailRequest = new MailRequest();
                            oMailRequest.mailList = new List<MailList>();
                            if (loRemovedApplicableVendorPrequalificationDetails != null && loRemovedApplicableVendorPrequalificationDetails.Count > 0)
                            {
                                for (int i = 0; i < loRemovedApplicableVendorPrequalificationDetails.Count; i++)
                                {
                                    MailList orMailList = new MailList();
                                    orMailList.PROCESS_ID = lCountMail;
                                    orMailList.mailHeader = new MailHeader();
                                    orMailList.mailHeader.OBJECT_ID = new List<int>() { Convert.ToInt32(loRemovedApplicableVendorPrequalificationDetails[i].PREQUALIFICATION_DTL_ID) };
                                    orMailList.mailHeader.OPERATION_ID = (int)CEnumerator.Mail.Operations.ProcessVendorPrequalification;
                                    // Removed details get the cancellation mail type instead of
                                    // the notice type used for Update details.
                                    orMailList.mailHeader.SUB_OPERATION_ID = (int)CEnumerator.VendorManagement.VendorPrequalificationMailType.VendorCancelied;
                                    orMailList.mailHeader.EXT_MAIL_TYPE = (int)CEnumerator.Mail.ExtMailTypes.Content;
                                    orMailList.mailHeader.CONTENT_TYPE = (int)Wrench_Shared.CEnumerator.Mail.ContentTypes.HTML;
                                    oMailRequest.mailList.Add(orMailList);
                                    lCountMail = lCountMail + 1;
                                }
                                // oMailThread is always set here, because it was created in
                                // Section 5 under the same UnderReview condition.
                                oMailThread.FrameMailStructure(oMailRequest, ref oDsMailDetails);
                            }

                            // Sending only happens when framing produced at least one row in the
                            // first table of oDsMailDetails.
                            if (oDsMailDetails != null && oDsMailDetails.Tables.Count > 0 && oDsMailDetails.Tables[0].Rows.Count > 0)
                            {
                                CUtility oUtility = new CUtility(ref moBaton);
                                // The mailer gets a copy of the baton so that the background task
                                // does not share the caller's baton, which keeps the caller's
                                // messages and state out of the mail task.
                                CBaton oClonedBaton = oUtility.CopyBaton(moBaton);
                                CMail processMail = new CMail(ref oClonedBaton);

                                // The task is started and not awaited: the method returns Success
                                // right away, and an exception inside the task never reaches the
                                // catch block below.
                                Task.Factory.StartNew(() =>
                                {                                   
                                    processMail.MailOperationsBulk(CEnumerator.Mail.Operations.Send, ref oDsMailDetails,true,true);
                                });
                            }


                        }
                        // The edit is logged only after the statements succeed, using the stored
                        // reference number read in Section 2.
                        LogOperation(Wrench_Shared.CEnumerator.VendorManagement.Operations.Edit, (int)oUpdateVendorPrequalificationInfo.vendorPrequalificationHeader.PREQUALIFICATION_ID, "Vendor prequalification '" + sPrequalificationRefNo + "' updated successfully.", true);
                        eReturn = ReturnCode.Success;
                    }
                }
                #endregion

            }
            catch (Exception ex)
            {
                // Any exception is turned into message 1 carrying the exception text, and the
                // method returns Failure instead of throwing.
                loMsgParm = new List<string>();
                loMsgParm.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.VendorPrequalification, 1, loMsgParm, 1), string.Empty, -1, -1, string.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, ReturnCode.Failure, null);
            }
            finally
            {
                // Runs on every exit path, including the early returns inside the try block.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stage_End);
                oDiagnostics = null;
                oDBManager = null;
                loUpdateSQLs = null;
                oTools = null;
                loMsgParm = null;
               
            }
            // Success is only reached after the statements executed; every other path returns
            // Failure.
            return eReturn;
        }

        /// <summary>
        /// Called before a remove operation: it checks the request, validates the header and
        /// requires Edit security on the prequalification, and returns Success only when all three
        /// pass.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode ValidateRemovePrequalificationDetails(VendorPrequalificationInfo oRemoveVendorPrequalificationInfo)
        {
            ReturnCode eReturn = ReturnCode.Failure;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<string> loMsgParm = null;
            CUtility oUtility = new CUtility(ref moBaton);
            DataSetMapper oDataSetMapper = new DataSetMapper();
            bool bValidInput = true;
            try
            {
                #region Section 0 : Initialization

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stage);
                CDBManager oDBManager = new CDBManager(ref moBaton);
                CTools oTools = new CTools(ref moBaton);
                #endregion

                #region Section 1 : Validate input 

                if (oRemoveVendorPrequalificationInfo == null)
                {
                    // A null request adds message 2 and returns Failure, matching the update path.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.VendorPrequalification, 2, null, 1), string.Empty, -1, -1, string.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, ReturnCode.Failure, null);
                    return eReturn;
                }

                // A header without an operation is treated as a Remove operation, and this change
                // is written into the caller's object before it is validated.
                if (oRemoveVendorPrequalificationInfo.vendorPrequalificationHeader.OPERATION_ID == null)
                {
                    oRemoveVendorPrequalificationInfo.vendorPrequalificationHeader.OPERATION_ID = (int)CEnumerator.VendorManagement.Operations.Remove;
                }


                // A null vendorPrequalificationHeader throws on the line above before reaching
                // this check, and the catch block turns that into message 1.
                if (oUtility.ValidateInputData<VendorPrequalificationHeader>(oRemoveVendorPrequalificationInfo.vendorPrequalificationHeader) == ReturnCode.Failure)
                    return eReturn;
                #endregion

                #region Section 2 : Security Check

                CSecurity oSecurity = new CSecurity(ref moBaton);
                // Edit rights, not a separate remove right, are checked for this prequalification
                // and the current login; any result other than Granted returns Failure, and no
                // message is added here.
                if (oSecurity.CheckSecurity(CEnumerator.Objects.VendorPrequalification, (int)oRemoveVendorPrequalificationInfo.vendorPrequalificationHeader.PREQUALIFICATION_ID, Wrench_Shared.CEnumerator.VendorManagement.Security.Edit, moBaton.msLoginName) != CEnumerator.SecurityAccess.Granted)
                    return eReturn;
                #endregion

                // bValidInput is never set to false in this method, so reaching this line always
                // yields Success.
                if (bValidInput)
                    eReturn = ReturnCode.Success;
            }
            catch (Exception ex)
            {
                loMsgParm = new List<string>();
                loMsgParm.Add(ex.Message);
                // Exceptions, such as a missing header or a failed security lookup, become message
                // 1 with the exception text, and the method returns Failure.
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.VendorPrequalification, 1, loMsgParm, 1), string.Empty, -1, -1, string.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, ReturnCode.Failure, null);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stage_End);
                oDiagnostics = null;
                loMsgParm = null;
                oUtility = null;
            }
            return eReturn;
        }
    }

}
