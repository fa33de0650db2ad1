/*
 * Turns a reply into one result per action mail entry. For each entry it loads reply data through
 * CMailReplyDA.getMailReplyPostInfo and reads the internal and external mail flags. Those flags
 * choose the mail operation, its stored subject and the MAIL_TYPE. It then fills a ResultExtObj
 * with recipients, the "Re: " subject and the shared body, and may build an envelope sender and
 * save the returned external result. Output URLs and SAS tokens from all entries are gathered into
 * mailOutObj. After the loop, every URL is transferred and committed at once, and the token is
 * saved. Any exception goes to the baton's messages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Mail;
using Wrench_DataContract.Repository;
using Wrench_DataContract.Utilities;
using Wrench_SQLBank.ProcessManager;
using System.Paperless;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CMail : BaseManager
    {
        /// <summary>
        /// Records one reply per action mail entry and collects a result object for each one. Any
        /// exception ends the loop: its text goes to the baton's messages, and partial results come
        /// back with PROCESS_ID 0.
        /// </summary>
        public MailReplyOutput ProcessMailReply(MailReplyInfo mailReplyInfo)
        {
            // Shared across all loop passes: EXTERNAL_MAIL and sasToken end up holding the values
            // from the last entry that set them, while the URL list grows with each entry.
            MailReplyOutput mailOutObj = new MailReplyOutput();
            List<bool> res = new List<bool>();
            List<MailSetting> ext = new List<MailSetting>();
            List<PrEnvelopeSender> envelopeSender = new List<PrEnvelopeSender>();

            try
            {
                // Created before the null check, so a null actionMailList returns an empty result
                // list rather than a null one.
                mailOutObj.resultExtObj = new List<ResultExtObj>();
                if (mailReplyInfo.actionMailList != null)
                {
                    foreach (ActionMailList mailFromDesigner in mailReplyInfo.actionMailList)
                    {
                        string sender_name = null;
                        string sender_mail_id = null;
                        // This placeholder is replaced by the out argument of
                        // getMailReplyPostInfo, so the checks and the save below see whatever that
                        // call produced.
                        var extResult = new MailReplyOutput();
                        MailSetting objMailSetting = new MailSetting();
                        ResultExtObj resultObj = new ResultExtObj();
                        
                        // This call also commits pending work and inserts external reply rows
                        // before it returns the dataset.
                        DataSet source = CMailReplyDA.getMailReplyPostInfo(mailFromDesigner.strProcessInstanceId
                            , mailFromDesigner.intStageId, mailFromDesigner.configStageId
                            , mailFromDesigner.strRoutingId , mailFromDesigner.configAssociationObjectType
                            , mailFromDesigner.int_field_name_string_xml, mailFromDesigner.externalEmailID
                            , mailFromDesigner.iSL_NO, mailFromDesigner.intActionId, mailFromDesigner.logInfoId
                            , out extResult);

                        // The result carries the integer intProcessInsId, while the data call
                        // above took the string instance id.
                        resultObj.PROCESS_ID = mailFromDesigner.intProcessInsId;
                        resultObj.MAIL_TO = mailFromDesigner.strUserId;
                        resultObj.MAIL_CC = mailFromDesigner.strCCMailTo;
                        resultObj.MAIL_BCC = mailFromDesigner.strBCCMailTo;

                        string subject = string.Empty;
                        // Every entry gets the same body from the request; only the subject, stage
                        // and recipients differ per entry.
                        string body = mailReplyInfo.content;
                        DataTable objSetting = new DataTable();
                        switch (mailFromDesigner.configAssociationObjectType)
                        {
                            // Only object type "2014" reads sender and mail flags from the
                            // dataset. For other types the flags stay as the caller set them.
                            case "2014":
                                if (source != null)
                                {
                                    if (source.Tables[2].Rows.Count > 0)
                                    {
                                        // The sender name and address come from the Tables[2] row
                                        // whose EXECUTIONINFO_ID matches the first row of
                                        // Tables[0].
                                        sender_name = source.Tables[2].AsEnumerable().Where(row => row.Field<int>("EXECUTIONINFO_ID")
                                        == Convert.ToInt32(source.Tables[0].Rows[0]["EXECUTIONINFO_ID"])).Select(row => row.Field<string>("FIELD_NAME")).FirstOrDefault();
                                        sender_mail_id = source.Tables[2].AsEnumerable().Where(row => row.Field<int>("EXECUTIONINFO_ID")
                                        == Convert.ToInt32(source.Tables[0].Rows[0]["EXECUTIONINFO_ID"])).Select(row => row.Field<string>("FIELD_NAME_TL")).FirstOrDefault();
                                    }
                                    objSetting = source.Tables[0];
                                    if (objSetting != null && objSetting.Rows.Count > 0)
                                    {
                                        // These overwrite the flags the caller sent, so the
                                        // operation choice below uses the stored values. For
                                        // example, INTERNAL_REPLY 1 and EXTERNAL_MAIL 0 lead to
                                        // operation 126 and MAIL_TYPE 0.
                                        mailFromDesigner.actionMailId = objSetting.AsEnumerable().Select(row => row.Field<int>("INTERNAL_REPLY")).FirstOrDefault();
                                        mailFromDesigner.actionExtMailId = objSetting.AsEnumerable().Select(row => row.Field<int>("EXTERNAL_MAIL")).FirstOrDefault();
                                    }
                                }
                                break;
                            default:
                                break;
                        }

                        // The operation id follows the flags: internal only gives 126, external
                        // only gives 125, both give 127. MAIL_TYPE 0, 1 and 2 follow the same
                        // order.
                        objMailSetting.MAIL_OPERATION_ID = 126;   //Internal Mail
                        mailOutObj.EXTERNAL_MAIL = "0";
                        resultObj.MAIL_TYPE = 0;
                        // Neither flag positive also keeps 126 and type 0. Flags 1 and 3 give 127
                        // and type 2, because only "> 0" is tested here.
                        if (mailFromDesigner.actionMailId > 0 && mailFromDesigner.actionExtMailId > 0)
                        {
                            objMailSetting.MAIL_OPERATION_ID = 127;   //Both Mails
                            mailOutObj.EXTERNAL_MAIL = "2";
                            resultObj.MAIL_TYPE = 2;
                        }
                        else if (mailFromDesigner.actionExtMailId > 0)
                        {
                            objMailSetting.MAIL_OPERATION_ID = 125;   //External Mail
                            mailOutObj.EXTERNAL_MAIL = "1";
                            resultObj.MAIL_TYPE = 1;
                        }

                        // The subject of the reply's mail operation (its system mail settings, ENGINE #36).
                        DataSet dsSettings = new CDBManager(ref moBaton).GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ENGINE, 36, new List<string> { objMailSetting.MAIL_OPERATION_ID.ToString() }));
                        // With no settings row, the subject stays null, and the concatenation
                        // below then yields just "Re: ".
                        objMailSetting.MAIL_SUBJECT = dsSettings != null && dsSettings.Tables.Count > 0 && dsSettings.Tables[0].Rows.Count > 0 ? dsSettings.Tables[0].Rows[0]["MAIL_SUBJECT"].ToString() : null;
                        ext.Add(objMailSetting);
                        subject = "Re: " + objMailSetting.MAIL_SUBJECT;

                        resultObj.MAIL_SUBJECT = subject;
                        resultObj.MAIL_CONTENT = body;

                        // Reads Tables[0].Rows[0] directly, so the sender is only built when the
                        // dataset has at least one row. A DBNull in the cast columns throws.
                        if ((mailFromDesigner.actionMailId == 1 || mailFromDesigner.actionExtMailId == 1)
                            && source != null && source.Tables.Count > 0 && source.Tables[0].Rows.Count > 0)
                        {
                            // For object types other than "2014", sender_name and sender_mail_id
                            // stay null, so both always fall back to the ADDITIONAL_SENDER
                            // columns. This block needs a flag of exactly 1, so a flag of 3 counts
                            // as set above but builds no sender here.
                            PrEnvelopeSender sender = new PrEnvelopeSender
                            {
                                additionalSenderName = (sender_name != null ? sender_name : source.Tables[0].Rows[0]["ADDITIONAL_SENDER_NAME"].ToString()),
                                additionalSenderEmailAddress = (sender_mail_id != null ? sender_mail_id : source.Tables[0].Rows[0]["ADDITIONAL_SENDER_MAIL_ID"].ToString()),                                
                                batchOutHandler = (string)source.Tables[0].Rows[0]["BATCH_OUT_HANDLER"],
                                objectCaptionVariableName = (string)source.Tables[0].Rows[0]["OBJECT_CAPTION_VARIABLE_NAME"],
                                senderNameVar = (string)source.Tables[0].Rows[0]["SENDER_NAME_VAR"],
                                senderMailIdVar = (string)source.Tables[0].Rows[0]["SENDER_MAIL_ID_VAR"],
                                senderMailIdVar2 = (string)source.Tables[0].Rows[0]["SENDER_MAIL_ID_VAR2"],
                                objectProofId = (int)source.Tables[0].Rows[0]["OBJECT_PROOF_ID"],
                                actionProofId = (int)source.Tables[0].Rows[0]["ACTION_PROOF_ID"],
                                pdfBankId = (int)source.Tables[0].Rows[0]["PDF_BANK_ID"]
                            };
                            envelopeSender.Add(sender);
                        }
                        if (source != null && source.Tables.Count > 0)
                        {
                            if (source.Tables[0].Rows.Count > 0)
                            {
                                // An external-only entry gets STAGE_ID 0. When the dataset has no
                                // rows, STAGE_ID is left unset and nothing is saved.
                                if (mailFromDesigner.actionMailId > 0)
                                {
                                    resultObj.STAGE_ID = mailFromDesigner.intStageId;
                                }
                                else
                                {
                                    resultObj.STAGE_ID = 0;
                                }
                                // Saves the extResult that getMailReplyPostInfo returned, not
                                // resultObj.
                                res.Add(CMailReplyDA.saveExterResult(extResult));
                            }
                        }
                        // Added whether or not the dataset had rows, so the result list has one
                        // entry per action mail entry processed before any exception.
                        mailOutObj.resultExtObj.Add(resultObj);
                        if (extResult != null)
                        {
                            if (extResult.outputXmlURL != null)
                            {
                                // The first non-null list becomes the aggregate list itself; URLs
                                // from later entries are appended to that same list object.
                                if (mailOutObj.outputXmlURL == null)
                                {
                                    mailOutObj.outputXmlURL = extResult.outputXmlURL;
                                }
                                else
                                {
                                    foreach (var url in extResult.outputXmlURL)
                                    {
                                        mailOutObj.outputXmlURL.Add(url);
                                    }
                                }
                            }
                            if (extResult.sasToken != null)
                            {
                                // A later entry's token replaces an earlier one, so only the last
                                // token reaches saveSASToken.
                                mailOutObj.sasToken = extResult.sasToken;
                            }
                        }
                    }


                    // The file transfers are committed together after the loop.
                    if (mailOutObj.outputXmlURL != null && mailOutObj.outputXmlURL.Count > 0)
                    {
                        Paperless objClass = new Paperless();
                        // Transfers run in list order. If one throws, the commit below and the
                        // token save are skipped and the catch records the message.
                        for (int i = 0; i < mailOutObj.outputXmlURL.Count; i++)
                        {
                            objClass.transferPaperlessFile(mailOutObj.outputXmlURL[i]);
                        }
                        // One commit covers every transfer in the loop above.
                        CommonDA.DBCommit();
                    }
                    if (mailOutObj.sasToken != null)
                    {
                        // Saved once, after the transfers, from the last entry that returned a
                        // token.
                        CMailReplyDA.saveSASToken(mailOutObj.sasToken.ENVELOPE_FILE_PATH, mailOutObj.sasToken.ENVELOPE_TOKEN
                            , mailOutObj.sasToken.ENVELOPE_CREATED_DATE, mailOutObj.sasToken.STORAGE_TYPE);
                    }
                }
            }
            catch (Exception ex)
            {
                // mailOutObj keeps the result entries added before the exception; only these two
                // fields are reset.
                mailOutObj.PROCESS_ID = 0;
                mailOutObj.MAIL_TO = "";
                // MAIL message 1 takes the exception text as its single parameter.
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MAIL, 1, new List<string> { ex.Message }, 1));
            }
            return mailOutObj;
        }

    }
}
