--#298 AddDocument: the users a correspondence is sent to, by login name ({0} quoted login names, comma separated)
SELECT LOGIN_NAME, USER_NAME FROM USER_MSTR WHERE LOGIN_NAME IN ({0})
--#323 AddDocument: the user groups a correspondence's recipients name (GROUP_TYPE 2, {0} comma separated GROUP_IDs: USER_GROUP_MSTR.GROUP_CODE, as
--   ValidateDocumentProperties reads USERS_IN_GROUP), with the names its display lists take
SELECT GROUP_CODE AS GROUP_ID, GROUP_NAME FROM USER_GROUP_MSTR WHERE GROUP_CODE IN ({0})
--#111@CProjects.ManageCorrespondence ValidateManageCorrespondence: how many of the correspondences given ({0}, a comma list of CORR_IDs) exist, as COUNT
SELECT count(DISTINCT CORR_ID) AS "COUNT" FROM DOC_CORRESPONDENCE WHERE CORR_ID IN ({0})
--#44@CProjects.ManageCorrespondence ManageCorrespondence: a correspondence with its document's columns ({0} CORR_ID; INT_REV_NO is kept)
SELECT C.CORR_ID, D.* FROM DOC_CORRESPONDENCE C JOIN DOC_INFO D ON D.IDOC_ID = C.IDOC_ID WHERE C.CORR_ID = {0}
--#192 ManageCorrespondenceReadStatus: recipient {1} of correspondence {0} (the caller keeps the read status)
SELECT * FROM CORRESPONDENCE_RECIPIENTS WHERE CORR_ID = {0} AND RECIPIENTS = '{1}'
--#1008 ManageCorrespondenceReadStatus: recipient {2} of correspondence {1} set as the caller's SET statement says ({0}), of the recipient type {3} {4}
UPDATE CORRESPONDENCE_RECIPIENTS SET {0} WHERE CORR_ID = {1} AND RECIPIENTS = '{2}' AND RECIPIENTS_TYPE {3} {4}
