--#1 Acknowledge (AcknowledgeTransmittal): the acknowledgement fields and the Acknowledged status ({0} the SET list) written to transmittal {1}
UPDATE TRANSMITTAL_MST SET {0} WHERE TRANS_ID = {1}
--#2 ManageAcknowledgeAttachment (DeleteTransAckAttachment): takes file {1} off the acknowledgement attachments of transmittal {0}, as the insert beside it keeps them
DELETE FROM TRANS_ACK_ATTACHMENT WHERE TRANS_ID = {0} AND ACK_FILE_ID = {1}
--#3 ValidateManageAcknowledgeAttachment (GetTransmittalDetails): the originator of transmittal {0} if it is login {1}, as USER_ID: the login that created it (CreateTransmittal grants its creator the originator's access; MODULE_TRANSMITTAL #4 reads the creator so)
SELECT CREATED_BY AS USER_ID FROM TRANSMITTAL_MST WHERE TRANS_ID = {0} AND CREATED_BY = '{1}'
