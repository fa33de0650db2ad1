--#1 Acknowledge (AcknowledgeTransmittal): the acknowledgement fields and the Acknowledged status ({0} the SET list) written to transmittal {1}
UPDATE TRANSMITTAL_MST SET {0} WHERE TRANS_ID = {1}
