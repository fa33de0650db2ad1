--#1008 HideReplyPending: recipient {2} of correspondence {1} set as the caller's SET statement says ({0}), of the recipient type {3} {4}
UPDATE CORRESPONDENCE_RECIPIENTS SET {0} WHERE CORR_ID = {1} AND RECIPIENTS = '{2}' AND RECIPIENTS_TYPE {3} {4}
--#1@CDocument GetProperties: the properties of document {0} (CWorkflow.LogOperation's operation log reads DOC_NO, INT_REV_NO and VERSION_NO)
SELECT D.* FROM DOC_INFO D WHERE D.IDOC_ID = {0}
