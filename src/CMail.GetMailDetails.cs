/*
 * Fetches the details of one or more mails for the caller. Mail ids are read from the request's
 * properties and joined into a comma list. That list feeds four SQL statements, which run together
 * in a single database call. When exactly one mail is requested, its MESSAGE field is replaced
 * with the content loaded by GetMailMessage. All outcomes are reported through moBaton: a success
 * status or an error message, plus start and end diagnosis timings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data.SqlClient;
using System.Linq;
using Wrench_DataContract;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_Radar;
using Wrench_DataContract.Utilities;
using System.Net.Mail;
using Path = System.IO.Path;

namespace PelvaNix
{
    public partial class CMail
    {
        public DataResponse GetMailDetails(Wrench_DataContract.Utilities.DataRequest oDataRequest)
        {
            // The diagnostics object shares moBaton, so its timings are recorded against the same
            // request context.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            List<string> oErrParams = null;
            List<string> oParams = null;
            string mailIds = string.Empty;
            string mailContent = string.Empty;
            List<long> lMails = new List<long>();
            DataResponse resp = new Wrench_DataContract.Utilities.DataResponse();
            Dictionary<string, string> sqlStatements = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ChronTime);

                // Property names are matched case-insensitively through ToUpper. Each MAIL_IDS
                // match replaces lMails, so if the property appears more than once, the last one
                // wins.
                for (var i = 0; i < oDataRequest.objectProperties.Count; i++)
                {
                    if (oDataRequest.objectProperties[i].PROPERTY.ToUpper() == "MAIL_IDS" && oDataRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                    {
                        lMails = new List<long>();
                        lMails.AddRange(oDataRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<long>>());
                    }
                    else if (oDataRequest.objectProperties[i].PROPERTY.ToUpper() == "MAIL_IDS" && oDataRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<int>>() is List<int>)
                    {
                        lMails = new List<long>();
                        lMails.AddRange(oDataRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<long>>());
                    }
                }

                // For example, ids 5 and 9 become "5,9". With no ids, mailIds stays empty and that
                // empty string is still passed to every statement below.
                if (lMails.Count > 0)
                {
                    mailIds = string.Join(",", lMails);
                }

                sqlStatements = new Dictionary<string, string>();
                oParams = new List<string>();
                oParams.Add(mailIds);

                // The dictionary keys become the keys of resp.DataList, which the single-mail step
                // below reads as "MAIL_BOX".
                sqlStatements.Add("MAIL_BOX", CSQLManager.GetSQL(CEnumerator.Modules.BizLogicShared, 26, oParams));

                oParams = new List<string>();
                oParams.Add(mailIds);
                oParams.Add(moBaton.msLoginName);
                // The recipient statements take the login name as a second parameter, while the
                // attachment statement takes the numeric user id as text.
                sqlStatements.Add("MAIL_RECIPIENTS", CSQLManager.GetSQL(CEnumerator.Modules.BizLogicShared, 27, oParams));

                oParams = new List<string>();
                oParams.Add(mailIds);
                oParams.Add(moBaton.msLoginName);
                sqlStatements.Add("MAIL_RECIPIENTS_EXTERNAL", CSQLManager.GetSQL(CEnumerator.Modules.BizLogicShared, 28, oParams));

                oParams = new List<string>();
                oParams.Add(mailIds);
                oParams.Add(moBaton.iUserId.ToString());
                sqlStatements.Add("MAIL_ATTACHMENTS", CSQLManager.GetSQL(CEnumerator.Modules.BizLogicShared, 7, oParams));

                CDBManager dbManager = new CDBManager(ref moBaton);
                // All four statements go through one GetData call. If an exception occurs before
                // this line, the method returns the empty response created at the start.
                resp = dbManager.GetData(sqlStatements);

                // Only the first MAIL_BOX row is read. If that row or its MAIL_ID field is absent,
                // the indexing throws and the catch block reports a technical error.
                if (lMails.Count == 1)
                {
                    List<object> mailId = resp.DataList["MAIL_BOX"][0].Where(x => x.FieldName == "MAIL_ID").Select(x => (object)x.Value).ToList();
                    int mailIdInt = Convert.ToInt32(mailId[0]);
                    GetMailMessage(mailIdInt, ref mailContent);

                    // An empty result from GetMailMessage leaves the MESSAGE value from the
                    // database unchanged.
                    if (mailContent.Length > 0)
                    {
                        List<BaseDataType> mailContentFieldsList = resp.DataList["MAIL_BOX"][0];

                        for (int j = 0; j < mailContentFieldsList.Count; j++)
                        {
                            if (mailContentFieldsList[j].FieldName == "MESSAGE")
                            {
                                // This edits the field list held inside resp, so the returned
                                // response carries the loaded content.
                                mailContentFieldsList[j].Value = mailContent;
                            }
                        }
                    }
                }

                // The DataReturned status is set only when every step above succeeds.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ProcessCodes.DataReturned;
            }
            catch (Exception e)
            {
                oErrParams = new List<string>();
                oErrParams.Add(e.Message);
                // The exception text becomes the single parameter of the technical-error message.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogicShared, (int)CModMessages.ErrorCodes.TechnicalError, oErrParams, (int)CEnumerator.MessageType.Error));
            }
            finally
            {
                // The end timing is recorded on both the success and the error path.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndTime);

                oErrParams = null;
                oDiag = null;
                oParams = null;
            }

            return resp;
        }
    }
}
