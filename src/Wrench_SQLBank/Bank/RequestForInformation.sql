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
