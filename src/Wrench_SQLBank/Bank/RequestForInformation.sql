--#1 GetRfi: a request's header ({0} RFI id)
SELECT RH.RFI_ID, RH.INT_REV_NO, RH.ORDER_ID, RH.RFI_CATEGORY, RH.RFI_STATUS, RH.CREATED_BY FROM RFI_HDR RH WHERE RH.RFI_ID = {0}
--#2 RemoveConversation ({0} conversation id)
DELETE FROM RFI_CONVERSATIONS WHERE RFI_CONVERSATION_ID = {0}
--#3 RemoveConversationAttachment: one attachment of a conversation ({0} conversation id, {1} object id, {2} object type)
DELETE FROM RFI_CONVERSATION_ATTACHMENTS WHERE RFI_CONVERSATION_ID = {0} AND OBJECT_ID = {1} AND OBJECT_TYPE = {2}
--#4 RemoveConversationAttachments: every attachment of a conversation ({0} conversation id)
DELETE FROM RFI_CONVERSATION_ATTACHMENTS WHERE RFI_CONVERSATION_ID = {0}
--#5 UpdateConversation ({0} SET list, {1} conversation id)
UPDATE RFI_CONVERSATIONS SET {0} WHERE RFI_CONVERSATION_ID = {1}
--#6 UpdateConversationAttachment ({0} SET list, {1} conversation id, {2} object id, {3} object type)
UPDATE RFI_CONVERSATION_ATTACHMENTS SET {0} WHERE RFI_CONVERSATION_ID = {1} AND OBJECT_ID = {2} AND OBJECT_TYPE = {3}
--#7 RemoveConversationRecipient: one recipient of a conversation ({0} conversation id, {1} user id, {2} recipient type)
DELETE FROM RFI_CONVERSATION_RECIPIENTS WHERE RFI_CONVERSATION_ID = {0} AND USER_ID = {1} AND RECIPIENT_TYPE = {2}
--#101 GetRFIDetails: a request's header with its coordinator and creator ({0} RFI id)
SELECT RH.RFI_ID, RH.INT_REV_NO, RH.ORDER_ID, RH.RFI_REF_NO, RH.RFI_SUBJECT, RH.RFI_CATEGORY, RH.RFI_STATUS, RH.RFI_COORDINATOR, RH.CREATED_BY FROM RFI_HDR RH WHERE RH.RFI_ID = {0}
--#103 GetRFIRecipientsWithTypes: the recipients of a request with their types ({0} condition on RH)
SELECT RR.RFI_ID, RR.USER_ID, RR.RECIPIENT_TYPE FROM RFI_RECIPIENTS RR JOIN RFI_HDR RH ON RH.RFI_ID = RR.RFI_ID WHERE RR.USER_ID IS NOT NULL AND RR.RECIPIENT_TYPE IS NOT NULL {0}
--#104 GetRFIConversationUserDetails: the users a conversation went to with their types ({0} condition on RFIC)
SELECT RCR.RFI_CONVERSATION_ID, RCR.USER_ID, RCR.RECIPIENT_TYPE FROM RFI_CONVERSATION_RECIPIENTS RCR JOIN RFI_CONVERSATIONS RFIC ON RFIC.RFI_CONVERSATION_ID = RCR.RFI_CONVERSATION_ID
WHERE RCR.USER_ID IS NOT NULL AND RCR.RECIPIENT_TYPE IS NOT NULL {0}
--#105 GetRFIConversationDocumentList: the documents attached to a conversation ({0} condition on RFIC)
SELECT RCA.RFI_CONVERSATION_ID, RCA.OBJECT_ID, RCA.OBJECT_TYPE, RCA.FILE_NAME, RCA.ATTACHED_BY AS CREATED_BY FROM RFI_CONVERSATION_ATTACHMENTS RCA JOIN RFI_CONVERSATIONS RFIC ON RFIC.RFI_CONVERSATION_ID = RCA.RFI_CONVERSATION_ID
WHERE 1 = 1 {0}
--#4@CRequestForInformation.ReOpenRFI UpdateRFIDetails: a request's header takes the SET list ({0} the SET list, {1} RFI id)
UPDATE RFI_HDR SET {0} WHERE RFI_ID = {1}
--#1@CRequestForInformation.GetRFIConversations GetConversationListQuery: a request with its project and type ({0} condition on RH; {1}, {2} the language's description fields; {3} the reader's user id)
SELECT RH.RFI_ID, RH.INT_REV_NO, RH.REVISION, RH.ORDER_ID, OM.ORDER_NO, RH.RFI_REF_NO, RH.RFI_SUBJECT, RH.RFI_STATUS, RH.RFI_CATEGORY, RH.RFI_TYPE_ID, RTM.DESCRIPTION AS RFI_TYPE_DESCRIPTION,
    RH.IS_CONFIDENTIAL, RH.PRIORITY, RH.TARGET_DATE, RH.RFI_COORDINATOR, RH.CREATED_BY, UM.LOGIN_NAME AS CREATED_BY_NAME, RH.CREATED_ON, RH.LAST_EDITED_BY, RH.LAST_EDITED_ON
FROM RFI_HDR RH JOIN ORDER_MASTER OM ON OM.ORDER_ID = RH.ORDER_ID LEFT JOIN RFI_TYPE_MASTER RTM ON RTM.RFI_TYPE_ID = RH.RFI_TYPE_ID LEFT JOIN USER_MSTR UM ON UM.USER_ID = RH.CREATED_BY
WHERE 1 = 1 {0}
--#5@CRequestForInformation.GetRFIConversations GetRFIConversationsQuery: the conversations of a request ({0} condition on RH and the conversation's columns)
SELECT RFIC.RFI_CONVERSATION_ID, RFIC.RFI_ID, RFIC.INT_REV_NO, RFIC.PARENT_RFI_CONVERSATION_ID, RFIC.CONVERSATION_TYPE, RFIC.CONVERSATION_TEXT, RFIC.SEND_BY, RFIC.SEND_ON,
    RFIC.CREATED_BY, UM.LOGIN_NAME AS CREATED_BY_NAME, RFIC.CREATED_ON
FROM RFI_CONVERSATIONS RFIC JOIN RFI_HDR RH ON RH.RFI_ID = RFIC.RFI_ID LEFT JOIN USER_MSTR UM ON UM.USER_ID = RFIC.CREATED_BY WHERE 1 = 1 {0} ORDER BY RFIC.RFI_CONVERSATION_ID
--#4@CRequestForInformation.GetRFIConversations GetRFIConversationsAttachmentsQuery: the attachments of a request's conversations ({0} condition on RH and the conversation's columns)
SELECT RCA.RFI_CONVERSATION_ID, RCA.OBJECT_ID, RCA.OBJECT_TYPE, RCA.FILE_ID, RCA.IDOC_ID, RCA.FILE_NAME, RCA.FILE_URL, RCA.ATTACHMENT_DESCRIPTION, RCA.ATTACHED_BY, RCA.ATTACHED_ON
FROM RFI_CONVERSATION_ATTACHMENTS RCA JOIN RFI_CONVERSATIONS RFIC ON RFIC.RFI_CONVERSATION_ID = RCA.RFI_CONVERSATION_ID JOIN RFI_HDR RH ON RH.RFI_ID = RFIC.RFI_ID WHERE 1 = 1 {0}
--#1@CRequestForInformation.ReplyForwardedRFI GetRFIOrderDetails: the project and status of a request to forward ({0} RFI id)
SELECT RH.RFI_ID, RH.ORDER_ID, RH.RFI_STATUS, RH.RFI_COORDINATOR, RH.CREATED_BY FROM RFI_HDR RH WHERE RH.RFI_ID = {0}
--#2@CRequestForInformation.ReplyForwardedRFI GetRFIConversationDetails: conversations of requests ({0} condition on the conversation's columns)
SELECT RFI_CONVERSATION_ID, RFI_ID, INT_REV_NO, PARENT_RFI_CONVERSATION_ID, CONVERSATION_TYPE, CONVERSATION_TEXT, SEND_BY, SEND_ON, CREATED_BY FROM RFI_CONVERSATIONS WHERE 1 = 1 {0}
--#3@CRequestForInformation.ReplyForwardedRFI UpdateReplyForwardRFI: a request's header takes the SET list ({0} the SET list, {1} RFI id)
UPDATE RFI_HDR SET {0} WHERE RFI_ID = {1}
--#102 GetRFIConversationDetails: conversations of requests ({0} condition on the conversation's columns)
SELECT RFI_CONVERSATION_ID, RFI_ID, INT_REV_NO, PARENT_RFI_CONVERSATION_ID, CONVERSATION_TYPE, CONVERSATION_TEXT, SEND_BY, SEND_ON, CREATED_BY FROM RFI_CONVERSATIONS WHERE 1 = 1 {0}
--#1@CRequestForInformation.ReOpenRFI GetRevNoDetails: a request's revision ({0} RFI id)
SELECT RH.RFI_ID, RH.INT_REV_NO, RH.REVISION FROM RFI_HDR RH WHERE RH.RFI_ID = {0}
--#2@CRequestForInformation.ReOpenRFI GetRFIStatus: the project and status of a request ({0} RFI id)
SELECT RH.RFI_ID, RH.ORDER_ID, RH.RFI_STATUS FROM RFI_HDR RH WHERE RH.RFI_ID = {0}
--#3@CRequestForInformation.ReOpenRFI UpdateRFIConvConvType: the conversations of a request of the given type take the SET list ({0} the SET list, {1} RFI id, {2} the conversation type)
UPDATE RFI_CONVERSATIONS SET {0} WHERE RFI_ID = {1} AND CONVERSATION_TYPE = {2}
