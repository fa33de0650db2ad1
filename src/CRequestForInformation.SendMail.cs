/*
 * Validates an incoming reply or forward on a request-for-information record, and sends
 * notification mail after an operation on such a record. ValidateReplyForwardedRFI loads the
 * record to find its project. It then runs several checks and adds a message to moBaton for each
 * one that fails, so the caller sees all problems at once. SendMail loads the record header, its
 * recipients, the conversation's users and its documents in one batched query. It picks a mail
 * body type and a recipient list from the operation, has CMail frame a mail DataSet from them, and
 * hands the actual send to a background task. Both methods report through moBaton.Messages and a
 * ReturnCode, and both wrap their work in diagnostic Enter and Exit calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Mail;
using Wrench_DataContract.RequestForInformation;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.RequestForInformation;
using RFIOperations = Wrench_Shared.CEnumerator.RequestForInformation.Operations;
using RFI = Wrench_DataContract.RequestForInformation.RFI;
using Messages = Wrench_Shared.CEnumerator.RequestForInformation.Messages;

namespace PelvaNix
{
    public partial class CRequestForInformation
    {
        #region PRIVATE FUNCTIONS ***************************************************************

        /// <summary>
        /// This method will validate the structure of reply forwarded RFI object
        /// </summary>
        /// <param name="oRfi">RFI model</param>
        /// <returns>Return code</returns>
        private ReturnCode ValidateReplyForwardedRFI(RFI oRfi)
        {
            // Status starts as failure and is set to success in one place only, so every early
            // return and every exception reports failure.
            ReturnCode eProcessStatus = ReturnCode.CompletedUnsuccessfully;
            // The helpers are built on the same moBaton by reference, so the messages and user
            // context they use or add are the ones the caller later reads.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            DataSet oDsData = null;
            DataSet oDsDocuments = null;
            DataSet oDsRecipients = null;
            List<string> oMessageParams = null;
            List<string> oSQLFilters = null;
            string sConversationText = string.Empty;
            string sCreatedBy = string.Empty;
            // bSave collects the result of the later checks instead of returning at once, so every
            // failing check after the record lookup can add its own message before the method
            // ends.
            bool bSave = true;
            int iProjectId = -1;
            int iRFIStatus = -1;

            try
            {
                // Enter is logged here and Exit in the finally block, so the pair is balanced on
                // every path, including the early returns.
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Enter);

                // These checks guard the RFI_ID.ToString and RFI_ID.Value calls below; a missing
                // object, details block or id fails at once with the parameter error.
                if (oRfi == null || oRfi.rfiDetails == null || oRfi.rfiDetails.RFI_ID == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.RequestForInformation, Messages.MSG_ERROR_PARAMETER_OBJECT, null), String.Empty);
                    return eProcessStatus;
                }

                // If ValidateInputData does not succeed, this method returns failure without
                // adding a message of its own.
                if (oUtility.ValidateInputData(oRfi) != ReturnCode.CompletedSuccessfully)
                {
                    return eProcessStatus;
                }

                /* Get RFI details */
                oSQLFilters = new List<string>();
                // The record id is the only filter value passed to the GetRFIDetails SQL template.
                oSQLFilters.Add(oRfi.rfiDetails.RFI_ID.ToString());
                oDsData = oDBManager.GetData(CSQLManager.GetSQL(Modules.RequestForInformation, RFIDetails.GetRFIDetails, oSQLFilters), false);
                // Only the first row is read. A missing DataSet, table or row means the record was
                // not found, and the method fails with the no-data message.
                if (oDsData != null && oDsData.Tables.Count > 0 && oDsData.Tables[0].Rows.Count > 0)
                {
                    Int32 iRfiId = oRfi.rfiDetails.RFI_ID.Value;
                    // Int32.TryParse sets its out value to 0 when parsing fails, so an unparsable
                    // ORDER_ID makes the project id 0, not the -1 default.
                    Int32.TryParse(oDsData.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iProjectId);
                    Int32.TryParse(oDsData.Tables[0].Rows[0]["RFI_STATUS"].ToString(), out iRFIStatus);
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.RequestForInformation, Messages.MSG_ERROR_NO_DATA, null), String.Empty);
                    return eProcessStatus;
                }

                /* Validate If Project is active */
                if (ValidateProject(iProjectId) != ReturnCode.CompletedSuccessfully) bSave = false;
                /* Validate if Conversation has Blank Data */
                if (oRfi.rfiConversations == null || oRfi.rfiConversations.conversationDetails == null || oRfi.rfiConversations.conversationDetails.CONVERSATION_TEXT == null || oRfi.rfiConversations.conversationDetails.CONVERSATION_TEXT.Length < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.RequestForInformation, Messages.MSG_ERROR_CONVERSATION_TEXT_EMPTY, null), String.Empty);
                    bSave = false;
                }
                /* Validate Request type is Reply/ForwardConversaion/ Answer */
                if (oRfi.rfiConversations != null && oRfi.rfiConversations.conversationDetails != null)
                {
                    // The parent and recipient checks run only when the operation id is null or 0.
                    // Any non-zero operation id skips both.
                    if (oRfi.rfiConversations.conversationDetails.OPERATION_ID == null || oRfi.rfiConversations.conversationDetails.OPERATION_ID == 0)
                    {
                        // A conversation without a parent id gets the same empty-text message as
                        // blank content.
                        if (oRfi.rfiConversations.conversationDetails.PARENT_RFI_CONVERSATION_ID == null)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.RequestForInformation, Messages.MSG_ERROR_CONVERSATION_TEXT_EMPTY, null), String.Empty);
                            bSave = false;
                        }
                        else
                        {
                            oSQLFilters = new List<string>();
                            // The filter is a SQL fragment appended to the template; for a parent
                            // id of 57 it reads " AND RFI_CONVERSATION_ID = 57".
                            oSQLFilters.Add(" AND RFI_CONVERSATION_ID = " + oRfi.rfiConversations.conversationDetails.PARENT_RFI_CONVERSATION_ID.ToString() + "");
                            oDsDocuments = oDBManager.GetData(CSQLManager.GetSQL(Modules.RequestForInformation, RFIDetails.GetRFIConversationDetails, oSQLFilters), false);
                            // No row for the parent conversation means the user is replying to a
                            // conversation that does not exist, so saving is blocked.
                            if (oDsDocuments == null || oDsDocuments.Tables.Count == 0 || oDsDocuments.Tables[0].Rows.Count == 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.RequestForInformation, Messages.MSG_ERROR_CONVERSATION_TEXT_EMPTY, null), String.Empty);
                                bSave = false;
                            }
                        }

                        // The recipient check runs even when the earlier parent checks failed.
                        // MakeParm adds two equality conditions to a fresh parameter DataSet: the
                        // conversation id equals the parent id, and the user id equals the current
                        // user taken from the baton.
                        oDsDocuments = new DataSet();
                        CSQLManager.MakeParm(ref oDsDocuments, "RFI_CONVERSATION_ID", DBManager.DataTypes.Integer, oRfi.rfiConversations.conversationDetails.PARENT_RFI_CONVERSATION_ID.ToString(), DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDsDocuments, "USER_ID", DBManager.DataTypes.Integer, moBaton.iUserId.ToString(), DBManager.DBOperators.Equals);
                        // A count of zero means the current user was not a recipient of the parent
                        // conversation, so they may not reply to it or forward it.
                        if (oDBManager.GetRowCount("RFI_CONVERSATION_RECIPIENTS", "RFI_CONVERSATION_ID", oDsDocuments) == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.RequestForInformation, Messages.MSG_ERROR_USER_CANNOT_PERFORM_OPERATION, null), String.Empty);
                            bSave = false;
                        }
                    }
                }

                // Success is set only when no check above cleared bSave.
                if (bSave) eProcessStatus = ReturnCode.CompletedSuccessfully;
            }
            catch(Exception ex)
            {
                // The exception text becomes the single parameter of the process-error message,
                // and the status stays failure.
                List<string> oParams = new List<string>();
                oParams.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.RequestForInformation, Messages.MSG_ERROR_RFI_PROCESS, oParams), String.Empty);
        }
            finally
            {

                // The finally block runs after every return inside try, so Exit is always logged
                // before the method hands back its status.
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Exit);

                oDiag = null;
                oDBManager = null;
                oUtility = null;
                oMessageParams = null;
            }

            return eProcessStatus;
        }

        /// <summary>
        /// This method will trigger email after any operation
        /// </summary>
        /// <param name="iRFIid">RFI identifier</param>
        /// <param name="iRFIConversationID">Conversation Identifier</param>
        /// <param name="eOperations">Operations passed</param>
        /// <returns>Return code</returns>
        private ReturnCode SendMail(int iRFIid, int iRFIConversationID, RFIOperations eOperations)
        {
            // As in the validator, only the end of the try block sets success, so each early
            // return reports failure.
            ReturnCode eProcessStatus = ReturnCode.CompletedUnsuccessfully;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            DataSet oDsMailDetails;
            MailList oMailList = null;
            MailRequest oMailRequest = null;
            CMail oMailThread;
            DataSet oDsData = null;
            int iType = -1;
            List<string> oParams = null;
            List<string> oSQLFilters = null;
            List<string> oQueryParams = null;
            List<MailInternalUser> oMailUsers = new List<MailInternalUser>();
            List<LogDetails> oLogDetails = new List<LogDetails>();
            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Enter);

                CDBManager oDBManager = new CDBManager(ref moBaton);

                // The four statements are added in a fixed order, and that order sets the table
                // indexes used below: 0 is the record details, 1 the recipients with types, 2 the
                // conversation user details and 3 the conversation document list.
                oSQLFilters = new List<string>();
                oQueryParams = new List<string>();

                oQueryParams.Add(iRFIid.ToString());
                oSQLFilters.Add(CSQLManager.GetSQL(Modules.RequestForInformation, RFIDetails.GetRFIDetails, oQueryParams));

                oQueryParams = new List<string>();
                // This fragment limits the recipients to the record; for record 12 it reads " AND
                // RH.RFI_ID = 12".
                oQueryParams.Add(" AND RH.RFI_ID = " + iRFIid.ToString() + "");
                oSQLFilters.Add(CSQLManager.GetSQL(Modules.RequestForInformation, RFIDetails.GetRFIRecipientsWithTypes, oQueryParams));

                oQueryParams = new List<string>();
                // The same parameter list feeds both of the last two statements, so both filter by
                // this conversation id.
                oQueryParams.Add(" AND RFIC.RFI_CONVERSATION_ID = " + iRFIConversationID.ToString() + "");
                oSQLFilters.Add(CSQLManager.GetSQL(Modules.RequestForInformation, RFIDetails.GetRFIConversationUserDetails, oQueryParams));
                oSQLFilters.Add(CSQLManager.GetSQL(Modules.RequestForInformation, RFIDetails.GetRFIConversationDocumentList, oQueryParams));

                // The batch runs in one call and is expected to return one table per statement.
                oDsData = oDBManager.GetData(oSQLFilters, false);

                // Exactly four tables and a record row are required. Without them, no switch case
                // can read its columns, and the method fails with no-data.
                if (oDsData == null || oDsData.Tables.Count != 4 || oDsData.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.RequestForInformation, Messages.MSG_ERROR_NO_DATA, null), String.Empty);
                    return eProcessStatus;
                }

                // Each case sets the mail body type and builds the recipient list; MAIL_MODE
                // carries each user's role in the mail. Any operation not listed leaves iType at
                // -1 and is rejected after the switch.
                switch (eOperations)
                {
                    /* Resolved by internal user */
                    case RFIOperations.Resolved:
                        iType = (int)CMail.MailBodyType.RFIResolved;
                        if (oDsData.Tables[0].Rows[0]["RFI_COORDINATOR"] != DBNull.Value)
                        {
                            oMailUsers.Add(new MailInternalUser
                            {
                                USER_ID = Convert.ToInt32(oDsData.Tables[0].Rows[0]["RFI_COORDINATOR"]),
                                MAIL_MODE = (int)RFIRecipientType.Coordinator
                            });
                        }
                        if (oDsData.Tables[0].Rows[0]["CREATED_BY"] != DBNull.Value)
                        {
                            oMailUsers.Add(new MailInternalUser
                            {
                                USER_ID = Convert.ToInt32(oDsData.Tables[0].Rows[0]["CREATED_BY"]),
                                MAIL_MODE = (int)RFIRecipientType.Assignee
                            });
                        }
                        break;
                    /* Reopened by external user*/
                    case RFIOperations.Reopen:
                        iType = (int)CMail.MailBodyType.RFIReopen;
                        // Field<int> throws on a DBNull value, so a null USER_ID or RECIPIENT_TYPE
                        // ends in the catch block below.
                        oMailUsers.AddRange(oDsData.Tables[1].AsEnumerable().Select(x => new MailInternalUser
                        {
                            USER_ID = x.Field<int>("USER_ID"),
                            MAIL_MODE = x.Field<int>("RECIPIENT_TYPE")
                        }).ToList());

                        if (oDsData.Tables[0].Rows[0]["RFI_COORDINATOR"] != DBNull.Value)
                        {
                            oMailUsers.Add(new MailInternalUser
                            {
                                USER_ID = Convert.ToInt32(oDsData.Tables[0].Rows[0]["RFI_COORDINATOR"]),
                                MAIL_MODE = (int)RFIRecipientType.Assignee
                            });
                        }
                        if (oDsData.Tables[0].Rows[0]["CREATED_BY"] != DBNull.Value)
                        {
                            oMailUsers.Add(new MailInternalUser
                            {
                                USER_ID = Convert.ToInt32(oDsData.Tables[0].Rows[0]["CREATED_BY"]),
                                MAIL_MODE = (int)RFIRecipientType.Assignee
                            });
                        }
                        break;
                    /* Reassigned */
                    case RFIOperations.Reassigned:
                        iType = (int)CMail.MailBodyType.RFIReassign;
                        if (oDsData.Tables[0].Rows[0]["RFI_COORDINATOR"] != DBNull.Value)
                        {
                            oMailUsers.Add(new MailInternalUser
                            {
                                USER_ID = Convert.ToInt32(oDsData.Tables[0].Rows[0]["RFI_COORDINATOR"]),
                                MAIL_MODE = (int)RFIRecipientType.Coordinator
                            });
                        }
                        if (oDsData.Tables[0].Rows[0]["CREATED_BY"] != DBNull.Value)
                        {
                            oMailUsers.Add(new MailInternalUser
                            {
                                USER_ID = Convert.ToInt32(oDsData.Tables[0].Rows[0]["CREATED_BY"]),
                                MAIL_MODE = (int)RFIRecipientType.Coordinator
                            });
                        }
                        oMailUsers.AddRange(oDsData.Tables[1].AsEnumerable().Select(x => new MailInternalUser
                        {
                            USER_ID = x.Field<int>("USER_ID"),
                            MAIL_MODE = (int)RFIRecipientType.Assignee
                        }).ToList());
                        break;
                    /* New RFI Created */
                    case RFIOperations.Create:
                        iType = (int)CMail.MailBodyType.RFICreate;
                        // The list is not deduplicated. If the coordinator is also the creator,
                        // that user appears twice, once from each column.
                        if (oDsData.Tables[0].Rows[0]["RFI_COORDINATOR"] != DBNull.Value)
                        {
                            oMailUsers.Add(new MailInternalUser
                            {
                                USER_ID = Convert.ToInt32(oDsData.Tables[0].Rows[0]["RFI_COORDINATOR"]),
                                MAIL_MODE = (int)RFIRecipientType.Coordinator
                            });
                        }
                        if (oDsData.Tables[0].Rows[0]["CREATED_BY"] != DBNull.Value)
                        {
                            oMailUsers.Add(new MailInternalUser
                            {
                                USER_ID = Convert.ToInt32(oDsData.Tables[0].Rows[0]["CREATED_BY"]),
                                MAIL_MODE = (int)RFIRecipientType.Coordinator
                            });
                        }
                        if (oDsData.Tables[1] != null)
                        {
                            oMailUsers.AddRange(oDsData.Tables[1].AsEnumerable().Select(x => new MailInternalUser
                            {
                                USER_ID = x.Field<int>("USER_ID"),
                                MAIL_MODE = (int)RFIRecipientType.Assignee
                            }).ToList());
                        }
                        break;
                    /* Assignee Changed */
                    case RFIOperations.AssigneeChanged:
                        iType = (int)CMail.MailBodyType.RFIAssigneeChange;
                        if (oDsData.Tables[0].Rows[0]["RFI_COORDINATOR"] != DBNull.Value)
                        {
                            oMailUsers.Add(new MailInternalUser
                            {
                                USER_ID = Convert.ToInt32(oDsData.Tables[0].Rows[0]["RFI_COORDINATOR"]),
                                MAIL_MODE = (int)RFIRecipientType.Assignee
                            });
                        }
                        if (oDsData.Tables[0].Rows[0]["CREATED_BY"] != DBNull.Value)
                        {
                            oMailUsers.Add(new MailInternalUser
                            {
                                USER_ID = Convert.ToInt32(oDsData.Tables[0].Rows[0]["CREATED_BY"]),
                                MAIL_MODE = (int)RFIRecipientType.Assignee
                            });
                        }
                        oMailUsers.AddRange(oDsData.Tables[1].AsEnumerable().Select(x => new MailInternalUser
                        {
                            USER_ID = x.Field<int>("USER_ID"),
                            MAIL_MODE = x.Field<int>("RECIPIENT_TYPE")
                        }).ToList());
                        break;
                    /* Coordinator Changed */
                    case RFIOperations.CoordinatorChanged:
                        // CoordinatorChanged builds the same list in the same way as
                        // AssigneeChanged and differs only in the mail body type.
                        iType = (int)CMail.MailBodyType.RFICoordinatorChange;
                        if (oDsData.Tables[0].Rows[0]["RFI_COORDINATOR"] != DBNull.Value)
                        {
                            oMailUsers.Add(new MailInternalUser
                            {
                                USER_ID = Convert.ToInt32(oDsData.Tables[0].Rows[0]["RFI_COORDINATOR"]),
                                MAIL_MODE = (int)RFIRecipientType.Assignee
                            });
                        }
                        if (oDsData.Tables[0].Rows[0]["CREATED_BY"] != DBNull.Value)
                        {
                            oMailUsers.Add(new MailInternalUser
                            {
                                USER_ID = Convert.ToInt32(oDsData.Tables[0].Rows[0]["CREATED_BY"]),
                                MAIL_MODE = (int)RFIRecipientType.Assignee
                            });
                        }
                        oMailUsers.AddRange(oDsData.Tables[1].AsEnumerable().Select(x => new MailInternalUser
                        {
                            USER_ID = x.Field<int>("USER_ID"),
                            MAIL_MODE = x.Field<int>("RECIPIENT_TYPE")
                        }).ToList());
                        break;
                    /* Document add email */
                    case RFIOperations.DocumentAdd:
                        iType = (int)CMail.MailBodyType.RFIDocumentAdd;
                        if (oDsData != null && oDsData.Tables.Count > 1 && oDsData.Tables[2].Rows.Count > 0)
                        {
                            oMailUsers.AddRange(oDsData.Tables[2].AsEnumerable().Select(x => new MailInternalUser
                            {
                                USER_ID = x.Field<int>("USER_ID"),
                                MAIL_MODE = x.Field<int>("RECIPIENT_TYPE")
                            }).ToList());
                        }
                        break;
                    /* Document Link */
                    case RFIOperations.DocumentLink:
                        iType = (int)CMail.MailBodyType.RFIDocumentLink;
                        if (oDsData != null && oDsData.Tables.Count > 2 && oDsData.Tables[3].Rows.Count > 0)
                        {
                            if (oDsData.Tables[3].Rows[0]["CREATED_BY"] != DBNull.Value)
                            {
                                oMailUsers.Add(new MailInternalUser
                                {
                                    USER_ID = Convert.ToInt32(oDsData.Tables[3].Rows[0]["CREATED_BY"]),
                                    MAIL_MODE = (int)RFIRecipientType.Coordinator
                                });
                            }
                        }
                        break;
                }

                // The method fails with no-data when the operation had no case or when every
                // candidate column or table was empty.
                if (iType < 0 || oMailUsers == null || oMailUsers.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.RequestForInformation, Messages.MSG_ERROR_NO_DATA, null), String.Empty);
                    return eProcessStatus;
                }

                /* Frame Parameters for email service */
                oDsMailDetails = new DataSet();
                oMailRequest = new MailRequest();
                oMailRequest.mailList = new List<MailList>();
                oMailList = new MailList();
                oMailList.PROCESS_ID = (int)Process.SEND_MAIL_OUTLOOK;
                oMailList.mailHeader = new MailHeader
                {
                    OBJECT_ID = new List<int> { iRFIConversationID },
                    OPERATION_ID = (int)RFIOperations.Email,
                    SUB_OPERATION_ID = iType,
                    EXT_MAIL_TYPE = (int)CEnumerator.MailType.Advanced,
                    CONTENT_TYPE = (int)CEnumerator.Mail.ContentTypes.HTML
                };
                oMailList.mailInternalUsers = oMailUsers;
                oMailRequest.mailList.Add(oMailList);

                CMail oMail = new CMail(ref moBaton);

                // Mail is sent only when framing succeeds and returns at least one row. If framing
                // yields nothing, no mail is sent, yet the method still reports success below.
                if (oMail.FrameMailStructure(oMailRequest, ref oDsMailDetails) == ReturnCode.CompletedSuccessfully && oDsMailDetails != null && oDsMailDetails.Tables.Count > 0 && oDsMailDetails.Tables[0].Rows.Count > 0)
                {
                    //invoke email service
                    CUtility oUtility = new CUtility(ref moBaton);
                    // The background task gets its own copy of the baton and its own CMail, so the
                    // send does not use moBaton while this method returns and the caller goes on.
                    CBaton oThreadBaton = oUtility.CopyBaton(moBaton);
                    oMailThread = new CMail(ref oThreadBaton);

                    // The task from StartNew is not awaited, so the caller does not wait for
                    // delivery, and an error inside MailOperationsBulk is not caught by this
                    // method's catch block.
                    System.Threading.Tasks.Task.Factory.StartNew(() =>
                    {
                        oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.Send, ref oDsMailDetails, true, true);
                    });
                }

                // Success here means the mail was handed to the background task or skipped after
                // an empty framing, not that it was delivered.
                eProcessStatus = ReturnCode.CompletedSuccessfully;

            }
            catch (Exception ex)
            {
                List<string> oMessageParams = new List<string>();
                oMessageParams.Add(ex.Message);

                // The exception message is passed as the parameter of the process-error message,
                // and the status stays failure.
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.RequestForInformation, Messages.MSG_ERROR_RFI_PROCESS, oMessageParams), String.Empty);
            }
            finally
            {
                // Exit is logged on every path, including the no-data returns above.
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Exit);

                oDiag = null;
                oParams = null;
            }

            return eProcessStatus;
        }
        #endregion PRIVATE FUNCTIONS ************************************************************
    }
}
