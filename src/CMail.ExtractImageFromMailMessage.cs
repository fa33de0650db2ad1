/*
 * Turns inline base64 images in an outgoing HTML body into attachments referenced by content id,
 * and provides helpers around mail sending: an attachment-permission check for orders, mobile push
 * notifications for a stored mail, an emailed verification OTP, and a message-content lookup by
 * run. ExtractImageFromMailMessage edits the MailBee message in place, rewriting its HTML body and
 * adding attachments. Both PushNotification overloads resolve device tokens from recipient login
 * names through QuoteSqlLiteral. They build the notification body with GetShortMessageFromHtml.
 * Only the overload taking a mail id checks and records a sent status.
 * GenerateEmailVerificationOTP frames an OTP mail with FrameMailStructure and hands sending to a
 * background task.
 */
using MailBee.ImapMail;
using MailBee.SmtpMail;
using Microsoft.Identity.Client;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Services;
using Wrench_DataContract.Mail;
using Wrench_DataContract.Notifications;
using Wrench_DataContract.Utilities;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.Mail;
using SQL = Wrench_DataContract.Utilities.SQL;
using MailMessage = Wrench_Shared.CEnumerator.MailMessage;
using MailRequest = Wrench_DataContract.Mail.MailRequest;

namespace PelvaNix
{
    public partial class CMail
    {
        /// <summary>
        /// Walks the HTML body for src attributes of one quote style, and saves each base64 data
        /// URI of a known image type as a file through CFileManager. Each saved image is attached
        /// with a content id, and every occurrence of that data URI in the body is replaced by a
        /// cid reference. An empty body returns mFail. A body without "base64," or without a src
        /// attribute returns mSuccess with the message unchanged.
        /// </summary>
        public CEnumerator.ReturnCode ExtractImageFromMailMessage(ref MailBee.Mime.MailMessage oMail)
        {
            CDiagnostics oDebug = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.mFail;
            List<string> oErrors = null;

            string sSrcDelimiter1 = string.Empty;
            string sSrcDelimiter2 = string.Empty;
            string sSrcDelimiter3 = string.Empty;
            string sCurrentSrc = string.Empty;
            string sDoubleQuoteSrc = string.Empty;
            string sBase64Delimiter = string.Empty;
            int iValLength = 0;
            List<int> oImageStartIndex = new List<int>();
            List<int> oImageEndIndex = new List<int>();
            List<string> oAllImageStrings = new List<string>();
            List<string> oAllBase64Strings = new List<string>();
            List<string> MIMEType = new List<string>();
            string sSrcValue = string.Empty;
            string sMailContent = string.Empty;
            int iImageIndex = 0;
            string sBase64String = string.Empty;
            CFileManager oLcmFileManager = null;
            string sMimeType = string.Empty;
            List<string> compressedFile = null;

            string sReturnfileName = string.Empty;
            string sContentId = string.Empty;
            try
            {

                oDebug.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // A null body throws here, and the catch returns mFail after logging the exception
                // text.
                if (oMail.BodyHtmlText.Length == 0)
                {
                    return oReturnCode;
                }
                sMailContent = oMail.BodyHtmlText;
                sDoubleQuoteSrc = "src=\"";
                sSrcDelimiter1 = "src='";
                sBase64Delimiter = "base64,";
                sSrcDelimiter2 = "'";
                // This is a cheap early exit, so bodies with no inline base64 data skip the scan
                // and the file manager entirely.
                if (sMailContent.Contains(sBase64Delimiter) == false)
                {
                    return CEnumerator.ReturnCode.mSuccess;
                }
                // Single-quoted src is checked first, so a body that contains both styles is
                // scanned only for src=' attributes. Double-quoted images in that body are left
                // inline.
                if (sMailContent.Contains(sSrcDelimiter1))
                {
                    sCurrentSrc = sSrcDelimiter1;
                    sSrcDelimiter3 = sSrcDelimiter2;
                }
                else if (sMailContent.Contains(sDoubleQuoteSrc))
                {
                    sCurrentSrc = sDoubleQuoteSrc;
                    sSrcDelimiter3 = "\"";
                }
                // This return is reached when the body has "base64," but no src attribute of
                // either quote style, for example when the data sits in a CSS url(). Nothing is
                // extracted in that case.
                if (sCurrentSrc.Length == 0 || sSrcDelimiter3.Length == 0)
                {
                    return CEnumerator.ReturnCode.mSuccess;
                }
                oLcmFileManager = new CFileManager(ref moBaton);

                int index = 0;
                while (true)
                {
                    // Each pass looks for the next src opener starting at index. When none
                    // remains, IndexOf gives -1 and the loop ends.
                    index = sMailContent.IndexOf(sCurrentSrc, index);
                    sSrcValue = string.Empty;
                    sReturnfileName = string.Empty;
                    if (index == -1)
                    {
                        break;
                    }

                    // index now points at the first character of the attribute value, and
                    // iValLength at its closing quote. For src="data:image/png;base64,…", the
                    // value runs from the 'd' of data up to the quote.
                    index = index + sCurrentSrc.Length;
                    iValLength = sMailContent.IndexOf(sSrcDelimiter3, index);
                    sSrcValue = sMailContent.Substring(index, iValLength - index);
                    // if it has base64 data
                    if (sBase64Delimiter.Length > 0)
                    {
                        // Only values carrying "base64," are treated as inline images. Ordinary
                        // src URLs are passed over.
                        if (sSrcValue.Contains(sBase64Delimiter))
                        {
                            oImageStartIndex.Add(index);
                            oImageEndIndex.Add(iValLength);
                            sBase64String = string.Empty;
                            iImageIndex = sBase64Delimiter.Length;
                            // sBase64String keeps only the encoded payload after "base64,", which
                            // is what SaveImageFromBase64 receives. sSrcValue keeps the whole data
                            // URI so it can be found and replaced in the body.
                            sBase64String = sSrcValue.Substring(sSrcValue.IndexOf(sBase64Delimiter) + iImageIndex);
                            oAllBase64Strings.Add(sBase64String);
                            oAllImageStrings.Add(sSrcValue);

                            // The extension comes from the data URI's media type. Types outside
                            // these five, such as image/svg+xml, leave it empty, so the image is
                            // not saved and stays inline.
                            if (sSrcValue.Contains("data:image/jpeg;base64,"))
                            {
                                sMimeType = ".jpeg";
                            }
                            else if (sSrcValue.Contains("data:image/png;base64,"))
                            {
                                sMimeType = ".png";
                            }
                            else if (sSrcValue.Contains("data:image/bmp;base64,"))
                            {
                                sMimeType = ".bmp";
                            }
                            else if (sSrcValue.Contains("data:image/gif;base64,"))
                            {
                                sMimeType = ".gif";
                            }
                            else if (sSrcValue.Contains("data:image/jpg;base64,"))
                            {
                                sMimeType = ".jpg";
                            }
                            else
                            {
                                sMimeType = string.Empty;
                            }

                            // SaveImageFromBase64 returns the saved path through sReturnfileName.
                            // If it leaves the path empty, the body and attachments are not
                            // touched for this image.
                            if (sMimeType.Length > 0)
                            {
                                oLcmFileManager.SaveImageFromBase64(sBase64String, ref sReturnfileName, sMimeType, ref compressedFile);
                            }

                            if (sReturnfileName.Length > 0)
                            {
                                // The content id is the saved file name plus "@cid". A saved file
                                // named img1.png gives the id "img1.png@cid" and the body
                                // reference "cid:img1.png@cid".
                                sContentId = $"{Path.GetFileName(sReturnfileName)}@cid";
                                string sActualFileName = Path.GetFileName(sReturnfileName);

                                // Replace changes every occurrence of the same data URI, so an
                                // image repeated in the body becomes one attachment with one
                                // content id. The message body is updated after each image, so a
                                // failure later in the loop still leaves the earlier rewrites in
                                // oMail.
                                sMailContent = sMailContent.Replace(sSrcValue, $"cid:{sContentId}");
                                oMail.BodyHtmlText = sMailContent;

                                // The third argument links the attachment to the cid reference
                                // written into the body, so mail clients can show the image inline
                                // instead of as a separate file.
                                oMail.Attachments.Add(sReturnfileName, sActualFileName, sContentId);
                            }
                        }
                    }
                    index = index + sCurrentSrc.Length;
                }
                // Success is returned once no more src openers are found, whether or not any image
                // was extracted.
                return CEnumerator.ReturnCode.mSuccess;
            }
            catch (Exception ex)
            {
                oErrors = new List<string>();
                oErrors.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.mMail, 1, oErrors, (int)CEnumerator.ApplicationModules.mMessageBank));
            }
            finally
            {
                oDebug.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oErrors = null;
                oDebug = null;
                oLcmFileManager = null;
                compressedFile = null;

            }
            return oReturnCode;
        }

        /// <summary>
        /// Reports through bMailAttachmentRequired whether external mail attachments are allowed.
        /// It is false only for an order or external tender order on the order operation whose
        /// DENY_CORR_EXT_MAIL_ATTACHMENTS flag equals the Yes flag. Every other case leaves it
        /// true.
        /// </summary>
        CEnumerator.ReturnCode IsExtMailAttchementRequired(int iOperationId, int iObjectId,int  iObjectType, ref bool bMailAttachmentRequired)
        {
            CDiagnostics oDebug = new CDiagnostics(ref moBaton);
            CDBManager oDbManager;
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.mFail;
            string sMailAttchmentBlock = string.Empty;
            List<string> oTempParm;
            DataSet oDs;
            int isMailAttachmentBlock = 0;
            List<string> oErrors = null;

            try
            {
                oDebug.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oDbManager = new CDBManager(ref moBaton);
                // The default is set before any lookup, so a query that returns no rows, or a flag
                // value that does not parse, leaves attachments allowed.
                bMailAttachmentRequired = true;
                // Other object types and operations skip the query and return mSuccess with the
                // default of true.
                if (iObjectType == (int)CEnumerator.Objects.mExTenderOrder || iObjectType == (int)CEnumerator.Objects.mOrder)
                {
                    if (iOperationId == (int)CEnumerator.Operations.mOrder)
                    {
                        oDs = new DataSet();
                        oErrors = new List<string>();
                        oTempParm = new List<string>();
                        oTempParm.Add(iObjectId.ToString());
                        oErrors.Add(CSQLManager.GetSQL(Modules.mOrderManagement, (int)CEnumerator.SQLQueries.mExTenderOrder_MailAttachmentFlag, oTempParm));
                        oDs = oDbManager.GetData(oErrors, false);
                        if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(oDs.Tables[0].Rows[0]["DENY_CORR_EXT_MAIL_ATTACHMENTS"].ToString(), out isMailAttachmentBlock);
                            // A flag value that does not parse leaves 0, which is compared against
                            // the Yes flag in the same way as a stored value.
                            if (isMailAttachmentBlock == (int)CEnumerator.BooleanFlags.mYes)
                            {
                                bMailAttachmentRequired = false;
                            }
                            else
                            {
                                bMailAttachmentRequired = true;
                            }
                        }

                    }
                }
                
                return CEnumerator.ReturnCode.mSuccess;
            }
            catch (Exception ex)
            {
                // On an exception, only the raw message text is logged and mFail is returned. If
                // the failure comes after the default was set, the caller still sees true.
                moBaton.Messages.Add(ex.Message);
                return oReturnCode;
            }
            finally
            {
                oDebug.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDs = null;
                oDebug = null;
                oDbManager = null;
                oErrors = null;
                oTempParm = null;
            }

        }


        /// <summary>
        /// Sends one mobile notification for a mail to the devices registered for the given login
        /// names. It needs at least one device row and one push-data row for the mail. Otherwise it
        /// sends nothing and still returns mSuccess. This overload neither reads nor updates the
        /// mail's push status.
        /// </summary>
        CEnumerator.ReturnCode PushNotification(List<string> sLoginName,string sMessage, string sSubject, int iMailId)
        {
            CDiagnostics oDebug = new CDiagnostics(ref moBaton);
            CDBManager oDBManager;
            CNotifications oNotifications = null;
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.mFail;
            List<string> oTempParms;
            DataSet oDs;
            List<string> oErrors = null;
            IOTNotification oNotification = null;
            string sShortMsg = string.Empty;
            List<string> oRegistrationTokens = null;
            DataSet oDsMail = null;
            int iObjectId = -1;
            int iObjectType = -1;
            int iOperationId = -1;
            try
            {
                oDebug.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oDBManager = new CDBManager(ref moBaton);
                oNotifications = new CNotifications(ref moBaton);
                oRegistrationTokens = new List<string>();
                oDs = new DataSet();
                oErrors = new List<string>();
                oTempParms = new List<string>();
                // The login names are wrapped by QuoteSqlLiteral and joined with commas into a
                // single criteria value for the device query. For ["ann", "bob"] that is the
                // marker-wrapped ann, a comma, and the marker-wrapped bob.
                oTempParms.Add(string.Join(",", sLoginName.Select(x => QuoteSqlLiteral(x.ToString()))));
                oErrors.Add(CSQLManager.GetSQL(Modules.mConfiguration, (int)SQLQueries.mConfiguration_GetUserDeviceDetails, oTempParms));
                oDs = oDBManager.GetData(oErrors, false);
                if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                {
                    oDsMail = new DataSet();
                    oTempParms = new List<string>();
                    oTempParms.Add(iMailId.ToString());
                    oDsMail = oDBManager.GetData(CSQLManager.GetSQL(Modules.mMail, (int)SQLQueries.mGetMailPushData, oTempParms), false);
                    if (oDsMail != null && oDsMail.Tables.Count > 0 && oDsMail.Tables[0].Rows.Count > 0)
                    {
                        // One user can have several device rows, so tokens are made distinct
                        // before sending. USER_IDS below are made distinct in the same way.
                        oRegistrationTokens = oDs.Tables[0].AsEnumerable().Select(x => x.Field<string>("REGISTRATION_TOKEN")).Distinct().ToList();
                        if (sMessage.Length > 0)
                        {
                            GetShortMessageFromHtml(ref sShortMsg, sMessage);
                            // Text from "Mail Identifier" to the end is cut and ".." is appended.
                            // "Hello team Mail Identifier: 42" has the marker at index 11, so
                            // Remove keeps "Hello team " and gives "Hello team ..". Any exception
                            // from the cut is swallowed, and the preview is kept as it was.
                            if (sShortMsg.Length > 0 && sShortMsg.Contains("Mail Identifier"))
                            {
                                try
                                {
                                    sShortMsg = sShortMsg.Remove(sShortMsg.IndexOf("Mail Identifier"), sShortMsg.Length - sShortMsg.IndexOf("Mail Identifier")) + "..";
                                }
                                catch (Exception ex)
                                {

                                }
                            }
                        }

                        int.TryParse(oDsMail.Tables[0].Rows[0]["OBJECT_ID"].ToString(), out iObjectId);
                        int.TryParse(oDsMail.Tables[0].Rows[0]["OBJECT_TYPE"].ToString(), out iObjectType);
                        int.TryParse(oDsMail.Tables[0].Rows[0]["OPERATION_ID"].ToString(), out iOperationId);

                        oNotification = new IOTNotification();
                        oNotification.REGISTRATION_TOKEN = oRegistrationTokens;
                        oNotification.TITLE = moBaton.sUserName;
                        oNotification.SUB_TITLE = sSubject;
                        oNotification.MAIL_ID = iMailId;
                        oNotification.PRIORITY = "High";
                        oNotification.CONTENT_AVAILABLE = true;
                        // The notification title is the current user's name from the baton, and
                        // the subtitle is the mail subject.
                        oNotification.USER_IDS = oDs.Tables[0].AsEnumerable().Select(x => x.Field<int>("USER_ID")).Distinct().ToList();

                        // When the HTML yields no preview text, the subject is used as the body,
                        // so the notification never goes out with an empty body unless the subject
                        // is empty too.
                        oNotification.BODY = sShortMsg.Length > 0 ? sShortMsg : sSubject;
                        oNotification.OBJECT_ID = iObjectId;
                        oNotification.OBJECT_TYPE = iObjectType;
                        oNotification.MAIL_OPERATION_ID = iOperationId;
                        oNotification.NOTIFICATION_TYPE = "MailNotification";
                        oNotifications.SendMobileNotification(oNotification);
                    }
                }
                // mSuccess is returned whether or not a notification was sent. Only an exception
                // produces mFail.
                oReturnCode = CEnumerator.ReturnCode.mSuccess;
                return CEnumerator.ReturnCode.mSuccess;
            }
            catch (Exception ex)
            {
                moBaton.Messages.Add(ex.Message);
                return oReturnCode;
            }
            finally
            {
                oDebug.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDs = null;
                oDebug = null;
                oDBManager = null;
                oTempParms = null;
                oNotifications = null;
                oNotification = null;
                oErrors = null;
                oDsMail = null;
            }

        }


        /// <summary>
        /// Sends the push notification for a stored mail by id, at most once per mail. It first
        /// checks PUSH_NOTIFICATION_STATUS. It then loads the mail's recipients and subject, finds
        /// their registered devices, loads the push data and message, sends, and finally records
        /// the status.
        /// </summary>
        public CEnumerator.ReturnCode PushNotification(int iMailId)
        {
            CDiagnostics oDebug = new CDiagnostics(ref moBaton);
            CDBManager oDBManager;
            CNotifications oNotifications = null;
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.mFail;
            List<string> oTempParms;
            DataSet oDs;
            List<string> oErrors = null;
            IOTNotification oNotification = null;
            string sShortMsg = string.Empty;
            List<string> oRegistrationTokens = null;
            DataSet oDsMail = null;
            int iObjectId = -1;
            int iObjectType = -1;
            int iOperationId = -1;

            List<string> oSentTo = new List<string>();
            string sMessage = string.Empty;
            string sSubject = string.Empty;
            List<SQL> oSQL = null;
            int ireturnVal = 0;
            DataSet oPushDS = null;
            try
            {
                oDebug.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oDBManager = new CDBManager(ref moBaton);

                //return if mail already sent
                oPushDS = new DataSet();
                // This builds the MAIL_ID equality filter for reading the stored push status of
                // this mail.
                CSQLManager.MakeParm(ref oPushDS, "MAIL_ID", CEnumerator.DBManager.DataTypes.mInt32, iMailId.ToString(), CEnumerator.DBManager.DBOperators.mEqual);
                if(oDBManager.GetFieldValue("MAIL_BOX", "PUSH_NOTIFICATION_STATUS", ref ireturnVal, oPushDS) == CEnumerator.ReturnCode.mSuccess)
                {
                    // A status of 1 means a notification was already sent, so the method returns
                    // mSuccess without sending again. If the status read itself fails, the method
                    // goes on and may send.
                    if(ireturnVal == 1)
                    {
                        return CEnumerator.ReturnCode.mSuccess;
                    }
                }

                oNotifications = new CNotifications(ref moBaton);
                oDs = new DataSet();
                oTempParms = new List<string>();
                oTempParms.Add(iMailId.ToString());
                oSQL = new List<SQL>();
                oSQL.Add(new SQL { Query = CSQLManager.GetSQL(Modules.mMail, (int)SQLQueries.mGetMailBoxDetails), Parameter = oTempParms });
                oDs = oDBManager.GetData(oSQL, false);
                if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                {
                    // Recipients are taken from MAIL_TO on every row of the mail-box result, while
                    // the subject is taken from the first row only.
                    oSentTo = oDs.Tables[0].AsEnumerable().Select(x => x.Field<string>("MAIL_TO")).ToList();
                    // Subject
                    sSubject = oDs.Tables[0].Rows[0]["SUBJECT"].ToString();

                    oRegistrationTokens = new List<string>();
                    oDs = new DataSet();
                    oErrors = new List<string>();
                    oTempParms = new List<string>();
                    // The recipient names become one comma-joined, marker-quoted criteria value,
                    // in the same way as in the login-name overload.
                    oTempParms.Add(string.Join(",", oSentTo.Select(x => QuoteSqlLiteral(x.ToString()))));
                    oErrors.Add(CSQLManager.GetSQL(Modules.mConfiguration, (int)SQLQueries.mConfiguration_GetUserDeviceDetails, oTempParms));
                    oDs = oDBManager.GetData(oErrors, false);
                    if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                    {
                        oDsMail = new DataSet();
                        oTempParms = new List<string>();
                        oTempParms.Add(iMailId.ToString());
                        oDsMail = oDBManager.GetData(CSQLManager.GetSQL(Modules.mMail, (int)SQLQueries.mGetMailPushData, oTempParms), false);
                        if (oDsMail != null && oDsMail.Tables.Count > 0 && oDsMail.Tables[0].Rows.Count > 0)
                        {
                            sMessage = oDsMail.Tables[0].Rows[0]["MESSAGE"].ToString();
                            oRegistrationTokens = oDs.Tables[0].AsEnumerable().Select(x => x.Field<string>("REGISTRATION_TOKEN")).Distinct().ToList();
                            if (sMessage.Length > 0)
                            {
                                GetShortMessageFromHtml(ref sShortMsg, sMessage);
                                if (sShortMsg.Length > 0 && sShortMsg.Contains("Mail Identifier"))
                                {
                                    try
                                    {
                                        sShortMsg = sShortMsg.Remove(sShortMsg.IndexOf("Mail Identifier"), sShortMsg.Length - sShortMsg.IndexOf("Mail Identifier")) + "..";
                                    }
                                    catch (Exception ex)
                                    {

                                    }
                                }
                            }

                            int.TryParse(oDsMail.Tables[0].Rows[0]["OBJECT_ID"].ToString(), out iObjectId);
                            int.TryParse(oDsMail.Tables[0].Rows[0]["OBJECT_TYPE"].ToString(), out iObjectType);
                            int.TryParse(oDsMail.Tables[0].Rows[0]["OPERATION_ID"].ToString(), out iOperationId);

                            oNotification = new IOTNotification();
                            oNotification.REGISTRATION_TOKEN = oRegistrationTokens;
                            oNotification.TITLE = moBaton.sUserName;
                            oNotification.SUB_TITLE = sSubject;
                            oNotification.MAIL_ID = iMailId;
                            oNotification.PRIORITY = "High";
                            oNotification.CONTENT_AVAILABLE = true;
                            oNotification.USER_IDS = oDs.Tables[0].AsEnumerable().Select(x => x.Field<int>("USER_ID")).Distinct().ToList();

                            oNotification.BODY = sShortMsg.Length > 0 ? sShortMsg : sSubject;
                            oNotification.OBJECT_ID = iObjectId;
                            oNotification.OBJECT_TYPE = iObjectType;
                            oNotification.MAIL_OPERATION_ID = iOperationId;
                            oNotification.NOTIFICATION_TYPE = "MailNotification";
                            // The push status is updated only after SendMobileNotification returns
                            // without throwing. A send that throws skips the update, so a later
                            // call will try again.
                            oNotifications.SendMobileNotification(oNotification);

                            //updating push status
                            oErrors = new List<string>();
                            oTempParms = new List<string>();
                            oTempParms.Add(iMailId.ToString());
                            // UpdatePushStatus takes the mail id as its only criteria value. This
                            // is the write that the status check at the top of the method reads on
                            // the next call.
                            oErrors.Add(CSQLManager.GetSQL(Modules.mMail, (int)SQLQueries.UpdatePushStatus,oTempParms)); 
                            oDBManager.ExecuteSQL(oErrors);
                        }
                    }
                }
                // mSuccess is also returned when the mail, the devices or the push data are
                // missing, in which case nothing is sent and the status is not updated.
                return CEnumerator.ReturnCode.mSuccess;
            }
            catch (Exception ex)
            {
                moBaton.Messages.Add(ex.Message);
                return oReturnCode;
            }
            finally
            {
                oDebug.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDs = null;
                oDebug = null;
                oDBManager = null;
                oTempParms = null;
                oNotifications = null;
                oNotification = null;
                oErrors = null;
                oDsMail = null;
            }

        }


        /// <summary>
        /// Checks that the object behind the OTP request exists, generates an OTP, and queues a
        /// single HTML mail carrying that OTP to the request's AUTHENTICATION_ID. The mail is
        /// framed synchronously, but it is sent on a background task. The method returns mSuccess
        /// once sending is started, or when no mail rows were framed.
        /// </summary>
        public CEnumerator.ReturnCode GenerateEmailVerificationOTP(WrenchOTP oGenerateOTP)
        {
            CDiagnostics oDebug = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            DataSet oDs = null;
            List<string> oErrors = null;
            CUtility oUtility = null;
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.mFail;
            try
            {
                oDebug.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oDBManager = new CDBManager(ref moBaton);
                oUtility = new CUtility(ref moBaton);
                CTools oTools = new CTools(ref moBaton);
                // A null request is reported with the OTP-missing login message, and mFail is
                // returned before any lookup.
                if (oGenerateOTP == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.mLogin, (int)LoginMessages.mOtpMissing, null, (int)ApplicationModules.mMessageBank));
                    return oReturnCode;
                }
                else
                {
                    // Only three object types are accepted: external order master, genealogy, and
                    // user. Each is checked by a row count on its own table and key. A missing row
                    // or any other type returns mFail with a message specific to that case.
                    if (oGenerateOTP.OBJECT_TYPE == (int)Objects.mExOrderMaster)
                    {
                        oDs = new DataSet();
                        CSQLManager.MakeParm(ref oDs, "ORDER_ID", CEnumerator.DBManager.DataTypes.mInt32, oGenerateOTP.OBJECT_ID.ToString(), CEnumerator.DBManager.DBOperators.mEqual);
                        if (oDBManager.GetRowCount("ORDER_MASTER", "ORDER_ID", oDs) < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.mDataConnector, (int)DataConnectorMsg.mExtOrderIdNotExist, null, (int)ApplicationModules.mMessageBank));
                            return oReturnCode;
                        }
                    }
                    else if (oGenerateOTP.OBJECT_TYPE == (int)Objects.mExGenealogy)
                    {
                        oDs = new DataSet();
                        CSQLManager.MakeParm(ref oDs, "GENO_KEY", CEnumerator.DBManager.DataTypes.mInt32, oGenerateOTP.OBJECT_ID.ToString(), CEnumerator.DBManager.DBOperators.mEqual);
                        if (oDBManager.GetRowCount("GENEALOGY", "GENO_KEY", oDs) < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.mLcmGenealogy, (int)LcmGenealogyMessage.mInvalidGenealogyKey, null, (int)ApplicationModules.mMessageBank));
                            return oReturnCode;
                        }
                    }
                    else if (oGenerateOTP.OBJECT_TYPE == (int)Objects.mUsers)
                    {
                        oDs = new DataSet();
                        CSQLManager.MakeParm(ref oDs, "USER_ID", CEnumerator.DBManager.DataTypes.mInt32, oGenerateOTP.OBJECT_ID.ToString(), CEnumerator.DBManager.DBOperators.mEqual);
                        if (oDBManager.GetRowCount("USER_MSTR", "USER_ID", oDs) < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.mUser, (int)UserMessages.mInvalidUserId, null, (int)ApplicationModules.mMessageBank));
                            return oReturnCode;
                        }
                    }
                    else
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.mMail, (int)MailMessage.mInvalidObjectType, null, (int)ApplicationModules.mMessageBank));
                        return oReturnCode;
                    }

                    oGenerateOTP.OTP_TYPE = 6;
                    String sOTP = String.Empty;
                    // A failed OTP generation returns mFail without framing any mail. GenerateOTP
                    // writes the code into sOTP, which is placed in the mail below.
                    if (oUtility.GenerateOTP(oGenerateOTP, ref sOTP) == CEnumerator.ReturnCode.mFail)
                    {
                        return oReturnCode;
                    }


                    CMail oMail = new CMail(ref moBaton);

                    oUtility = new CUtility(ref moBaton);

                    DataSet oDsMailDetails = new DataSet();



                    // One MailList with one recipient is wrapped in a MailRequest, because
                    // FrameMailStructure takes a whole request. The process id marks it as an
                    // external mail push task.
                    MailList oMailList = new MailList();
                    MailRequest oMailRequest = new MailRequest();
                    oMailRequest.mailList = new List<MailList>();

                    ((ProcessRequest)oMailList).PROCESS_ID = (int)CEnumerator.ProcessTypes.mTaskExtMailPush;



                    // The OTP is passed under the key "OTP" in ADDITIONAL_INFORMATION, the only
                    // place in this request that carries the code to the mail being framed.
                    Dictionary<string, List<string>> oAdditionalInfo = new Dictionary<string, List<string>>();
                    oAdditionalInfo.Add("OTP", new List<string>() { sOTP });


                    // The header ties the mail to the verified object, uses the external mail push
                    // operation with the email-authentication sub-operation, and asks for a single
                    // HTML mail.
                    oMailList.mailHeader = new MailHeader
                    {
                        OBJECT_TYPE = oGenerateOTP.OBJECT_TYPE,
                        OBJECT_ID = new List<int>() { oGenerateOTP.OBJECT_ID },
                        OPERATION_ID = (int)CEnumerator.Operations.mExternalMailPush,
                        SUB_OPERATION_ID = (int)CEnumerator.Operations.mExtMailPush_AuthenticateEmailId,
                        EXT_MAIL_TYPE = (int)CEnumerator.ExtMailType.mSingleMail,
                        CONTENT_TYPE = (int)ContentTypes.mHtml,
                        ADDITIONAL_INFORMATION = oAdditionalInfo
                    };


                    // The address being verified is the only external recipient, in the To mode.
                    oMailList.mailExternalUsers = new List<MailExternalUser>();
                    oMailList.mailExternalUsers.Add(new MailExternalUser
                    {
                        EXTERNAL_EMAIL_ID = oGenerateOTP.AUTHENTICATION_ID,
                        MAIL_MODE = (int)CEnumerator.Mail.MailMode.To
                    });


                    oMailRequest.mailList.Add(oMailList);
                    // FrameMailStructure fills oDsMailDetails. Its return code is not checked, and
                    // the rows test below decides whether anything is sent.
                    oMail.FrameMailStructure(oMailRequest, ref oDsMailDetails);

                    // If framing produced no rows, no mail is queued, yet the method still returns
                    // mSuccess.
                    if (oDsMailDetails != null && oDsMailDetails.Tables.Count > 0 && oDsMailDetails.Tables[0].Rows.Count > 0)
                    {

                        CBaton temp_moBaton = oUtility.CopyBaton(moBaton);
                        CMail oMailThread = new CMail(ref temp_moBaton);
                        // Sending runs on a separate task with a CMail built on the baton from
                        // CopyBaton. The method does not wait for it, so a send failure does not
                        // change the return code.
                        System.Threading.Tasks.Task.Factory.StartNew(() => { oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.mSendMail, ref oDsMailDetails, true, true); });
                    }


                    oReturnCode = CEnumerator.ReturnCode.mSuccess;



                }

                // This return also covers the case where no mail was queued, because only the
                // early checks and the OTP step return mFail.
                return CEnumerator.ReturnCode.mSuccess;
            }
            catch (Exception ex)
            {
                oErrors = new List<string>();
                oErrors.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.mLogin, (int)LoginMessages.mGenerateOTP, oErrors, (int)ApplicationModules.mMessageBank));
            }
            finally
            {
                oDebug.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDebug = null;
                oDBManager = null;
                oErrors = null;
            }

            return oReturnCode;
        }

        /// <summary>
        /// Looks up an existing message content id for the given mail text on the run linked to the
        /// object. It does so only for the listed operations whose mails are linked to objects
        /// manually. iMessageContentId changes only when a matching row is found.
        /// </summary>
        public CEnumerator.ReturnCode GetMessageContentId(int iObject_Id, int iObject_Type, int iOperation_Id, string sInputMailMessage, ref int iMessageContentId)
        {
            CDiagnostics oDebug = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.mFail;
            CDBManager oDBManager = null;
            List<string> oErrors = null;
            int iRunId = -1;
            List<int> iOperationCheckList = null;
            DataSet oDs = new DataSet();
            try
            {
                oDebug.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // A non-positive object id returns mFail immediately and leaves iMessageContentId
                // unchanged.
                if (iObject_Id <= 0)
                {
                    return oReturnCode;
                }
                oDBManager = new CDBManager(ref moBaton);
                CTools oTools = new CTools(ref moBaton);

                //Block auto-linking for mail box, The mail is being linked to object manually in this case.
                iOperationCheckList = new List<int> {
                    (int)CEnumerator.Operations.mProcessEngine,
                    (int)CEnumerator.Operations.mOrder_ExportUpload,
                    (int)CEnumerator.Operations.mGenealogy_TestStatus,
                    (int)CEnumerator.Operations.mKPI,
                    (int)CEnumerator.Operations.mGenealogy_Compliance,
                    (int)CEnumerator.Operations.mFormEngine,
                    (int)CEnumerator.Operations.mGenealogy,
                    (int)CEnumerator.Operations.mExTenderOrder_ExportUpload,
                    (int)CEnumerator.Operations.mExTenderOrder,
                    (int)CEnumerator.Operations.mExOrderAssembly,
                    (int)CEnumerator.Operations.mExOrderComplaint
                };
                oDs = new DataSet();
                // Operations outside the list skip both queries and return mSuccess with
                // iMessageContentId unchanged.
                if (iObject_Id > 0 && iOperationCheckList.Contains(iOperation_Id))
                {

                    oErrors = new List<string>();
                    oErrors.Add(iObject_Id.ToString());
                    // The run lookup takes two criteria in this order: the object id and the
                    // object type code for the data module.
                    oErrors.Add(CSQLManager.GetObjectTypeCode((Objects)iObject_Type, Modules.mData));
                    oDs = oDBManager.GetData(CSQLManager.GetSQL(Modules.mData, (int)SQLQueries.mGetRunId, oErrors), false);
                    if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(oDs.Tables[0].Rows[0]["RUN_ID"].ToString(), out iRunId);
                       
                        // A missing or non-positive RUN_ID stops here, so the content check runs
                        // only for a real run.
                        if (iRunId > 0)
                        {
                            oErrors = new List<string>();
                            oErrors.Add(iRunId.ToString());
                            oErrors.Add(((int)CEnumerator.BlobTypes.mMail).ToString());
                            oErrors.Add(sInputMailMessage);
                            // The content check takes the run id, the mail blob type and the raw
                            // mail text, in that order.
                            oDs = oDBManager.GetData(CSQLManager.GetSQL(Modules.mData, (int)SQLQueries.CheckMessageContentIdByRunId, oErrors), false);

                            if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                            {
                                // A MESSAGE_CONTENT_ID that does not parse sets iMessageContentId
                                // to 0.
                                int.TryParse(oDs.Tables[0].Rows[0]["MESSAGE_CONTENT_ID"].ToString(), out iMessageContentId);
                            }
                        }
                    }
                }
                // mSuccess means the lookup finished, not that a content id was found. The caller
                // must judge the result from iMessageContentId.
                oReturnCode = CEnumerator.ReturnCode.mSuccess;
                return oReturnCode;
            }
            catch (Exception ex)
            {
                oErrors = new List<string>();
                oErrors.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.mMail, 1, oErrors, (int)ApplicationModules.mMessageBank));
            }
            finally
            {
                oDebug.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oErrors = null;
                oDebug = null;
                oDBManager = null;
                oDBManager = null;
                oDs = null;
                iOperationCheckList = null;

            }
            return CEnumerator.ReturnCode.mFail;
        }

        /// <summary>
        /// Wraps a value in the marker string and turns each single quote inside it into two
        /// markers, producing one criteria item for the device-detail queries. For O'Neil, the
        /// result is marker, O, two markers, Neil, marker. A null value throws.
        /// </summary>
        private static string QuoteSqlLiteral(string sValue)
        {
            const string sQuote = "*_NCS_SINGLE_QUOTES_*";
            // Markers already in the value are doubled before quotes are replaced. If the steps
            // were swapped, the markers written for quotes would be doubled a second time.
            string sEscaped = sValue.Replace(sQuote, sQuote + sQuote).Replace("'", sQuote + sQuote);
            return sQuote + sEscaped + sQuote;
        }

    }
}
