/*
 * Builds a notification mail for a master item change and sends it in the background; only users
 * being edited or deleted produce a mail. SendMail builds a one-entry MailRequest for the affected
 * user and asks CMail to turn it into a mail details DataSet. If that set has rows, it passes the
 * set to a background task that runs under a copied baton with a system identity. The method
 * returns without waiting for the send to finish.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using System.Data;
using Wrench_DataContract.Mail;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CMaster
    {
        private ReturnCode SendMail(Masters.MasterItems eMasterItem, int iItemID, Masters.MailSubOperations eMailSubOperation, Dictionary<string, List<string>> rdAdditionalInformations = null)
        {
            ReturnCode ieReturnCode = ReturnCode.GeneralError;
            DataSet oDsMailDetails = new DataSet();
            try
            {
                if (eMasterItem == Masters.MasterItems.USER)
                {
                    if (eMailSubOperation == Masters.MailSubOperations.Edit || eMailSubOperation == Masters.MailSubOperations.Delete)
                    {
                        oDsMailDetails = new DataSet();
                        MailRequest oMailRequest = new MailRequest();
                        oMailRequest.mailList = new List<MailList>();
                        MailList oMailList = new MailList();
                        oMailList.PROCESS_ID = 1;
                        oMailList.mailHeader = new MailHeader();
                        // The item ID serves as both the mail's object and its recipient user, so
                        // the mail is about the same user it goes to.
                        oMailList.mailHeader.OBJECT_ID = new List<int>() { iItemID };
                        oMailList.mailHeader.OPERATION_ID = (int)CEnumerator.Parameter.MessageOperations.MasterMail;
                        oMailList.mailHeader.SUB_OPERATION_ID = (int)eMailSubOperation;
                        oMailList.mailHeader.EXT_MAIL_TYPE = (int)CEnumerator.Mail.ExtMailType.General_EML;
                        oMailList.mailHeader.CONTENT_TYPE = (int)CEnumerator.Mail.MailContentType.HTML_Pattern;
                        // Additional information is set only when supplied; otherwise the header
                        // keeps whatever value MailHeader starts with.
                        if (rdAdditionalInformations != null)
                            oMailList.mailHeader.ADDITIONAL_INFORMATION = rdAdditionalInformations;
                        oMailList.mailInternalUsers = new List<MailInternalUser>();
                        oMailList.mailInternalUsers.Add(new MailInternalUser { USER_ID = iItemID, MAIL_MODE = (int)CEnumerator.Mail.ExternalMailSource.TO});
                        oMailRequest.mailList.Add(oMailList);
                        CMail oCMail = new CMail(ref moBaton);
                        ieReturnCode = oCMail.FrameMailStructure(oMailRequest, ref oDsMailDetails);
                        // The send starts only when framing reports success and the first table of
                        // the returned set has at least one row.
                        if (ieReturnCode == ReturnCode.Successful && oDsMailDetails != null && oDsMailDetails.Tables.Count > 0 && oDsMailDetails.Tables[0].Rows.Count > 0)
                        {
                            CUtility oCUtility = new CUtility(ref moBaton);
                            // The copy is set to user ID 1 with system login and display names, so
                            // the background send runs under that identity.
                            CBaton moBatonclone = oCUtility.CopyBaton(moBaton);
                            moBatonclone.msLoginName = "System";
                            moBatonclone.sUserName = "System user";
                            moBatonclone.iUserId = 1;
                            CMail oMailThread = new CMail(ref moBatonclone);
                            // The task is not awaited, so a failure inside MailOperationsBulk
                            // never reaches this method's catch block.
                            Task.Factory.StartNew(() =>
                            {
                                oMailThread.MailOperationsBulk(0, ref oDsMailDetails, true, true);
                            });
                        }
                    }
                }
                // Reached on every path that does not throw, including non-user items and other
                // sub-operations.
                ieReturnCode = ReturnCode.Successful;
                return ieReturnCode;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
            }
        }        
    }
}
