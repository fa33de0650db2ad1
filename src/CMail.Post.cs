/*
 * Prepares an outgoing mail for posting. It reads one mail's detail rows, works out internal and
 * external recipients, reply targets and object-level mail settings, and stores them through
 * CMailDA.savePostMailData. That call returns a transmission token, email log ids and substituted
 * fields as JSON. When the mail is not a single mail and the caller sent no token, it may post the
 * linked transmission through TL.Post to get a token instead. Every failure is logged and turned
 * into an output with isAPIRequired set to 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Wrench_DataContract.Mail;
using Wrench_DataContract.Repository;
using Wrench_DataContract.Radar;
using Wrench_DataContract.Utilities;
using Wrench_SQLBank.ProcessManager;
using System.Data;
using Wrench_Utilities;
using System.Web;
using System.Diagnostics;
using PelvaNix.ErrorHandler;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PelvaNix
{
    public partial class CMail
    {
        public PostMailOutput Post(InternalMailId mailIds)
        {
            PostMailOutput mailOutObj = new PostMailOutput();
            try
            {
                // Only the first id in the request is read, so an empty mailIds list throws here
                // and ends in the catch block.
                DataSet mailDetail = CMailDA.getMailDetailById(mailIds.mailIds[0]);
                if (mailDetail.Tables.Count > 0)
                {
                    if (mailDetail.Tables[0].Rows.Count > 0)
                    {
                        // Rows with a null or empty MAIL_ID are skipped, and the rest are parsed
                        // to ints, so a non-numeric MAIL_ID throws a FormatException.
                        List<int> internalMailId = mailDetail.Tables[0].AsEnumerable().Where(row => !string.IsNullOrEmpty(row.Field<string>("MAIL_ID"))).Select(row => row["MAIL_ID"] as string).Select(int.Parse).ToList();
                        List<string> externalMailId = new List<string>();

                        // TL_ID, PROCESS_ID, STAGE_ID, LOGIN_NAME and RUN_ID are all taken from
                        // the first row; the other rows only add recipients and reply targets.
                        string transmissionID = mailDetail.Tables[0].AsEnumerable().Select(row => Convert.ToString(row["TL_ID"])).FirstOrDefault();
                        string externalRecipientMail = mailDetail.Tables[0].AsEnumerable().Where(row => row.Field<string>("RECIPIENTS") != null).Select(row => row.Field<string>("RECIPIENTS")).FirstOrDefault() ?? "";
                        // Entries equal to the fixed marker string are dropped. An empty
                        // RECIPIENTS still gives one empty entry, because "".Split(',') returns a
                        // single element.
                        externalMailId = externalRecipientMail.Split(',').ToList().FindAll(removeValue => removeValue != "*_NCS_SINGLE_QUOTES_**_NCS_SINGLE_QUOTES_*");
                        int processId = mailDetail.Tables[0].AsEnumerable().Select(row => row.Field<int>("PROCESS_ID")).FirstOrDefault();
                        int stageId = mailDetail.Tables[0].AsEnumerable().Select(row => row.Field<int>("STAGE_ID")).FirstOrDefault();
                        string outputMailId = mailDetail.Tables[0].AsEnumerable().Select(row => row.Field<string>("LOGIN_NAME")).FirstOrDefault();

                        string singleMailToTake = string.Empty;
                        var firstExternalMail = externalRecipientMail.Split(',').ToList().FindAll(removeValue => removeValue != "*_NCS_SINGLE_QUOTES_**_NCS_SINGLE_QUOTES_*").FirstOrDefault();
                        // Example: RECIPIENTS "a@x,b@y" picks "a@x"; an empty RECIPIENTS makes the
                        // first entry "", so the first row's LOGIN_NAME is used.
                        singleMailToTake = string.IsNullOrEmpty(firstExternalMail) ? mailDetail.Tables[0].AsEnumerable().Select(row => row.Field<string>("LOGIN_NAME")).FirstOrDefault() : firstExternalMail;

                        int runId = mailDetail.Tables[0].AsEnumerable().Select(row => row.Field<int>("RUN_ID")).FirstOrDefault();

                        List<int?> internalReplyMailId = mailDetail.Tables[0].AsEnumerable().Where(x => x.Field<int?>("SL_NO") != null).Select(r => r.Field<int?>("SL_NO")).ToList();
                        // Uses the same SL_NO filter as the line above, so the two lists line up
                        // row for row; each tuple holds the lower-cased external address, the mail
                        // mode and the SL_NO.
                        List<Tuple<String, int, int?>> externalReplyMailId = mailDetail.Tables[0].AsEnumerable().Where(x => x.Field<int?>("SL_NO") != null).Select(row => new Tuple<string, int, int?>(row.Field<string>("EXTERNAL_MAIL_ID").ToLower(), row.Field<int>("MAIL_MODE"), row.Field<int?>("SL_NO"))).ToList();

                        //check object level mail setting
                        List<MailSetting> objMailSetting = JsonConvert.DeserializeObject<List<MailSetting>>(JsonConvert.SerializeObject(mailDetail.Tables[1])).Where(x => x.OPERATION_ID == 0).ToList();
                        // Table 1 goes through JSON into MailSetting objects, and only the rows
                        // with OPERATION_ID 0 count as object-level settings.
                        var mailopr = objMailSetting.Select(x => x.MAIL_OPERATION_ID.ToString()).ToList();
                        string objMailOprid = string.Join(",", mailopr);
                        // All() is true on an empty list, so enablelink becomes 1 when there is no
                        // object-level setting, and also when every setting allows links in
                        // internal or external mail.
                        bool enable_link = objMailSetting.All(x => (x.ENABLE_LINK_IN_EXT_MAIL.Value == 1 || x.ENABLE_LINK_IN_INT_MAIL.Value == 1));
                        int enablelink = enable_link == true ? 1 : 0;
                        
                        string intUserId = string.Empty;
                        string EmailLogIds = string.Empty;
                        string transmissionTokenDA = string.Empty;
                        string substitutedFieldTxt = string.Empty;
                        
                        // The user id goes in empty; the transmission token, the log ids and the
                        // substituted-field JSON all come back through the out parameters.
                        CMailDA.savePostMailData(mailIds.mailIds[0], intUserId, internalMailId, singleMailToTake, externalMailId, transmissionID, out transmissionTokenDA, out EmailLogIds, out substitutedFieldTxt
                            , stageId, internalReplyMailId, externalReplyMailId, runId, mailIds.PROCESS_ID, objMailOprid, enablelink);
                        // isSinglemail becomes 1 if any internal mail id exists and 0 otherwise;
                        // the caller's value is kept only when both lists are empty.
                        if ((internalMailId.Count() + externalMailId.Count()) > 0)
                            mailIds.isSinglemail = internalMailId.Count() > 0 ? 1 : 0;
                        List<TransmissionEmailLogInfo> substitutedFields = JsonSerializer<List<TransmissionEmailLogInfo>>.DeSerialize(substitutedFieldTxt);
                        if (string.IsNullOrEmpty(outputMailId))
                            outputMailId = mailIds.OUTPUT_EMAIL_ID;
                        // Transmission posting runs only when the caller sent no token, and only
                        // after the action count reports SUCCESSFUL_RESULT 1; the token from
                        // TL.Post then replaces the one returned by the save.
                        if (mailIds.isSinglemail == 0 && mailIds.tlToken==null)
                        {
                            ProcessRequest Port = new ProcessRequest();
                            PMActionDA.getCompletedActionCount(mailIds.PROCESS_ID, transmissionID, out Port);

                            if (Port.SUCCESSFUL_RESULT == 1)
                            {
                                int transmissionId = Convert.ToInt32(transmissionID);
                                PostOutput objMail = TL.Post(new TransmissionId
                                {
                                    TL_ID = transmissionId
                                }, true);
                                transmissionTokenDA = objMail.tlToken;
                            }
                        }

                        mailOutObj.tlToken = transmissionTokenDA;
                        mailOutObj.formFieldNames = "";
                        mailOutObj.isSinglemail = mailIds.isSinglemail;
                        mailOutObj.isAPIRequired = 1;
                        mailOutObj.PROCESS_ID = mailIds.PROCESS_ID;
                        mailOutObj.EmailLogIds = EmailLogIds;
                        // substitutedFields is never null in a successful output; null JSON turns
                        // into an empty list.
                        if (substitutedFields == null)
                            substitutedFields = new List<TransmissionEmailLogInfo>();
                        mailOutObj.substitutedFields = substitutedFields;
                    } 
                }
                // If the dataset has no tables or table 0 has no rows, the output keeps its
                // defaults: isAPIRequired 0 and PROCESS_ID null.
                return mailOutObj;
            }
            catch (Exception ex)
            {
                CExceptions.server_exception = ex;
                FileLogger.LogError(ex);
                // The exception manager gets delegates for the class name, method name, stack
                // trace and full text.
                CExceptionManager.ExceptionHandling(new Func<string>(() => { 
                    return this.GetType().FullName;
                }), new Func<string>(() => { 
                    return MethodBase.GetCurrentMethod().Name;
                }), new Func<string>(() => { 
                    return ex.StackTrace;
                }), new Func<string>(() => { 
                    return ex.ToString();
                }));
                mailOutObj.PROCESS_ID = mailIds.PROCESS_ID;
                // isAPIRequired is 0 here, against 1 on the success path.
                mailOutObj.isAPIRequired = 0;
                return mailOutObj;
            }
        }
    }
}
