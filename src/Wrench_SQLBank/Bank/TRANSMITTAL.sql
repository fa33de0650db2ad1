--#1011@CTransmittal.CreateTransmittal CreateTransmittal: records the reference number of a new transmittal as the last one generated for its type in the project ({0} the SET list, {1} ORDER_ID, {2} TRANS_TYPE_CODE, {3} the number's template)
UPDATE ORDER_TRANSMITTAL_TYPES SET {0} WHERE ORDER_ID = {1} AND TRANS_TYPE_CODE = '{2}' AND coalesce(NUM_TEMPLATE_ID, -1) = {3}
--#81@CTransmittal.CreateTransmittal CreateTransmittal: the e-mail addresses of the recipients of transmittal {0} other than its sender {1}, for the sender's address book
SELECT U.EMAIL_ADDRESS FROM TRANS_TO_CC_DL_DET R JOIN USER_MSTR U ON U.LOGIN_NAME = R.USER_ID WHERE R.TRANS_ID = {0} AND U.LOGIN_NAME <> '{1}' AND coalesce(U.EMAIL_ADDRESS, '') <> ''
--#1@CTransmittal.UpdateTransmittal UpdateTransmittal (GET_EMAIL_ADDRESS_BY_TRANS_ID): the e-mail addresses of the recipients of transmittal {0} other than its editor {1}, for the editor's address book (as #81@CTransmittal.CreateTransmittal gives them to the create)
SELECT U.EMAIL_ADDRESS FROM TRANS_TO_CC_DL_DET R JOIN USER_MSTR U ON U.LOGIN_NAME = R.USER_ID WHERE R.TRANS_ID = {0} AND U.LOGIN_NAME <> '{1}' AND coalesce(U.EMAIL_ADDRESS, '') <> ''
--#7@CTransmittal.GetTransmittalDetails GetTransmittalDetails: the header of transmittal {0} with its project and type (TRANSMITTAL_HEADER)
SELECT T.*, O.ORDER_NO, O.ORDER_DESCRIPTION, TT.TRANS_DESC AS TRANS_TYPE_DESC FROM TRANSMITTAL_MST T LEFT JOIN ORDER_MASTER O ON O.ORDER_ID = T.PROJECT_ID
LEFT JOIN TRANSMITTAL_TYPE_MSTR TT ON TT.TRANS_CODE = T.TRANS_TYPE_CODE AND TT.CATEGORY = 0 WHERE T.TRANS_ID = {0}
--#5@CTransmittal.GetTransmittalDetails GetTransmittalDetails: the documents of transmittal {0} with the file of the attached revision (as #7@CTransmittal.ValidateRelease: the attach keeps no file), {1} the optional document fields (",A,B" or empty) (DOC_DETAILS)
SELECT D.TRANS_ID, D.IDOC_ID, D.INT_REV_NO, coalesce(R.FILE_ID, I.FILE_ID) AS FILE_ID, I.DOC_NO, I.DOC_DESCRIPTION {1} FROM TRANS_DOC_DET D JOIN DOC_INFO I ON I.IDOC_ID = D.IDOC_ID
LEFT JOIN DOC_INFO_REV R ON R.IDOC_ID = D.IDOC_ID AND R.INT_REV_NO = D.INT_REV_NO AND D.IS_OLD_REVISION = 1 WHERE D.TRANS_ID = {0} ORDER BY I.DOC_NO
--#6@CTransmittal.GetTransmittalDetails GetTransmittalDetails: the report file of transmittal {0} (REPORT_DETAILS)
SELECT T.TRANS_ID, T.REPORT_FILE_ID, F.ORIGINAL_F_NAME FROM TRANSMITTAL_MST T JOIN FILE_INDEX F ON F.FILE_ID = T.REPORT_FILE_ID WHERE T.TRANS_ID = {0}
--#2@CTransmittal.GetTransmittalDetails GetTransmittalDetails: the attachments of transmittal {0} (ATTACHMENTS_DETAILS)
SELECT A.TRANS_ID, A.FILE_ID, A.DESCRIPTION, F.ORIGINAL_F_NAME FROM TRANSMITTAL_ATTACHMENT A LEFT JOIN FILE_INDEX F ON F.FILE_ID = A.FILE_ID WHERE A.TRANS_ID = {0}
--#9@CTransmittal.GetTransmittalDetails GetTransmittalDetails: the recipients of transmittal {0} in their order (USER_INFO; CreateXchangeRequest reads USER_ID and TO_CC_DL)
SELECT R.TRANS_ID, R.USER_ID, R.TO_CC_DL, R.USER_ID AS LOGIN_NAME, R.TO_CC_DL AS USER_CATEGORY, R.NO_OF_COPIES, R.SL_NO, U.USER_NAME, U.EMAIL_ADDRESS
FROM TRANS_TO_CC_DL_DET R LEFT JOIN USER_MSTR U ON U.LOGIN_NAME = R.USER_ID WHERE R.TRANS_ID = {0} ORDER BY R.SL_NO
--#3@CTransmittal.GetTransmittalDetails GetTransmittalDetails: the distribution options of transmittal {0} (DISTRIBUTION_OPTION)
SELECT TRANS_ID, DOC_TYPE, NEED_REF_DOC FROM DISTRIBUTION_OPTION_TRANSMITTAL WHERE TRANS_ID = {0}
--#1@CTransmittal.GetTransmittalDetails GetTransmittalDetails: the files attached to the acknowledgement of transmittal {0} (ACKNOWLEDGEMENT_ATTACHMENT), kept as ManageAcknowledgeAttachment writes them (ACK_FILE_ID, ACK_FILE_REMARKS), under the attachment input's names
SELECT A.TRANS_ID, A.ACK_FILE_ID AS FILE_ID, A.ACK_FILE_REMARKS AS DESCRIPTION, F.ORIGINAL_F_NAME FROM TRANS_ACK_ATTACHMENT A LEFT JOIN FILE_INDEX F ON F.FILE_ID = A.ACK_FILE_ID WHERE A.TRANS_ID = {0}
--#4@CTransmittal.GetTransmittalDetails GetTransmittalDetails: the distribution option files of transmittal {0} as user {1} reads them (DISTRIBUTION_OPTION_FILES)
SELECT D.TRANS_ID, D.DOC_TYPE, D.IDOC_ID, D.FILE_ID, D.IS_CHECKED, D.REMARKS, F.ORIGINAL_F_NAME FROM TRANSMITTAL_DISTRIBUTION_OPTION_FILES D
LEFT JOIN FILE_INDEX F ON F.FILE_ID = D.FILE_ID WHERE D.TRANS_ID = {0} AND {1} > 0
--#8@CTransmittal.GetTransmittalDetails GetTransmittalDetails: the files of the documents sent with transmittal {0}, each the attached revision's (UPLOADED_FILES)
SELECT D.TRANS_ID, D.IDOC_ID, F.FILE_ID, F.ORIGINAL_F_NAME FROM TRANS_DOC_DET D JOIN DOC_INFO I ON I.IDOC_ID = D.IDOC_ID
LEFT JOIN DOC_INFO_REV R ON R.IDOC_ID = D.IDOC_ID AND R.INT_REV_NO = D.INT_REV_NO AND D.IS_OLD_REVISION = 1 JOIN FILE_INDEX F ON F.FILE_ID = coalesce(R.FILE_ID, I.FILE_ID) WHERE D.TRANS_ID = {0}
--#2@CTransmittal.ValidateUpdateTransmittal ValidateUpdateTransmittal (GET_TRANS_UPDATE): the header of transmittal {0} in the columns of the update input, with its creator
SELECT TRANS_ID, TRANS_REF_NO, TRANS_CATEGORY, TRANS_TYPE_CODE, PROJECT_ID, TRANS_DESC, CREATED_ON, LCS_CODE, REPORT_FILE_ID AS TRANS_REPORT_FILE_ID, REMARKS,
XCHANGE_CODE, DISTRIBUTION_LIST_ID, TRANSMIT_OLD_REVISION, CREATED_BY, TRANS_STATUS FROM TRANSMITTAL_MST WHERE TRANS_ID = {0}
--#11@CTransmittal.UpdateTransmittal UpdateTransmittal (UPDATE_TRANSMITTAL_MAIN): transmittal {1} takes the SET list {0}
UPDATE TRANSMITTAL_MST SET {0} WHERE TRANS_ID = {1}
--#9@CTransmittal.UpdateTransmittal UpdateTransmittal (REMOVE_TRANSMITTAL_MAIL_DETAILS): the recipients of transmittal {0}, before they are written again
DELETE FROM TRANS_TO_CC_DL_DET WHERE TRANS_ID = {0}
--#2@CTransmittal.UpdateTransmittal UpdateTransmittal (GET_TRANSMITTAL_DETAILS_BY_ID): the header of transmittal {0}
SELECT * FROM TRANSMITTAL_MST WHERE TRANS_ID = {0}
--#10@CTransmittal.UpdateTransmittal UpdateTransmittal (UPDATE_TRANS_LAST_GENERATED_NO): records the reference number as the last one generated for the type in the project ({0} the SET list, {1} ORDER_ID, {2} TRANS_TYPE_CODE, {3} the number's template)
UPDATE ORDER_TRANSMITTAL_TYPES SET {0} WHERE ORDER_ID = {1} AND TRANS_TYPE_CODE = '{2}' AND coalesce(NUM_TEMPLATE_ID, -1) = {3}
--#1@CTransmittal.ValidateUpdateTransmittal ValidateUpdateTransmittal (DUP_TRANS_UPDATE): the transmittals other than {0} that carry reference number {1} (TRANS_COUNT)
SELECT COUNT(*) AS TRANS_COUNT FROM TRANSMITTAL_MST WHERE TRANS_ID <> {0} AND TRANS_REF_NO = '{1}'
--#4@CTransmittal the header of transmittal {0}, narrowed by the caller to the fields it reads
SELECT * FROM TRANSMITTAL_MST WHERE TRANS_ID = {0}
--#75 DetachTransmittalDocs: the transmittal document {0} was last sent with, if any
SELECT TRANS_ID FROM DOC_INFO WHERE IDOC_ID = {0} AND TRANS_ID IS NOT NULL
--#90 DetachTransmittalDocs: the latest transmittal that holds document {0}, before the detach
SELECT MAX(TRANS_ID) AS TRANS_ID FROM TRANS_DOC_DET WHERE IDOC_ID = {0} HAVING MAX(TRANS_ID) IS NOT NULL
--#2004 DetachTransmittalDocs: document {0} is taken out of transmittal {1}
DELETE FROM TRANS_DOC_DET WHERE IDOC_ID = {0} AND TRANS_ID = {1}
--#86 ValidateAcknowledge: the recipients of transmittal {0} with their kind (To, CC, DL), narrowed by the caller to the fields it reads
SELECT TRANS_ID, USER_ID, TO_CC_DL, NO_OF_COPIES, SL_NO FROM TRANS_TO_CC_DL_DET WHERE TRANS_ID = {0}
--#11@CTransmittal.ValidateRelease ValidateRelease (QUERY_GET_TRANSMITTAL): the header of transmittal {0} with the type of its lifecycle state, narrowed by the caller to the fields it reads
SELECT * FROM (SELECT T.*, L.STATUS_TYPE AS LCS_TYPE FROM TRANSMITTAL_MST T LEFT JOIN LIFECYCLE_STATUS_MASTER L ON L.STATUS_CODE = T.LCS_CODE) TRANS_HDR WHERE TRANS_ID = {0}
--#1@CTransmittal.CreateLegacyTransmittal CreateLegacyTransmittal: the version and user revision of document {0} at its current revision, narrowed by the caller to the fields it reads
SELECT VERSION_NO, USER_REV_SERIES_ID, USER_REV_NO_VALUE, USER_REV_NO_STATUS, USER_REV_NO_INDEX FROM DOC_INFO WHERE IDOC_ID = {0}
--#2@CTransmittal.CreateLegacyTransmittal CreateLegacyTransmittal: the version and user revision of document {0} at its older revision {1}, narrowed by the caller to the fields it reads
SELECT VERSION_NO, USER_REV_SERIES_ID, USER_REV_NO_VALUE, USER_REV_NO_STATUS, USER_REV_NO_INDEX FROM DOC_INFO_REV WHERE IDOC_ID = {0} AND INT_REV_NO = {1}
--#7@CTransmittal.ValidateRelease ValidateRelease (QUERY_GET_EDRTRANSMITTAL_DOC_LIST): the documents of transmittal {0} (Latest flavour) with their revision, status, disposition, the origin and receipt rule of their level and the file of the attached revision (DOC_INFO's, or DOC_INFO_REV's for an older revision; the attach keeps no file) with its check-out (TRANS_DOCS)
SELECT D.IDOC_ID, D.INT_REV_NO, F.FILE_ID, coalesce(D.IS_OLD_REVISION, 0) AS IS_OLD_REVISION, I.DOC_NO, I.REV_NO_VALUE, I.USER_REV_NO_VALUE, I.VERSION_NO, I.CLIENT_DOC_NO, I.DOC_STATUS,
I.SPECTER_DISPOSITION, I.EXT_AGENCY_TRN_NO, I.EXT_AGENCY_TRN_RCPT_DATE, L.DOC_ORIGIN_CODE, L.RECEIPT_DETAILS, coalesce(F.IS_CHECKEDOUT, 0) AS IS_CHECKEDOUT
FROM TRANS_DOC_DET D JOIN DOC_INFO I ON I.IDOC_ID = D.IDOC_ID LEFT JOIN DP_LEVEL_DOC L ON L.GENO_KEY = I.GENO_KEY
LEFT JOIN DOC_INFO_REV R ON R.IDOC_ID = D.IDOC_ID AND R.INT_REV_NO = D.INT_REV_NO AND D.IS_OLD_REVISION = 1 LEFT JOIN FILE_INDEX F ON F.FILE_ID = coalesce(R.FILE_ID, I.FILE_ID) WHERE D.TRANS_ID = {0} ORDER BY I.DOC_NO
--#12@CTransmittal.ValidateRelease ValidateRelease (QUERY_GET_TRANSMITTAL_DOC_LIST): the documents of transmittal {0} (the flavour holding current and older revisions, TRANSMIT_OLD_REVISION 2), read as #7 reads them, each with the file of the revision it carries (TRANS_DOCS)
SELECT D.IDOC_ID, D.INT_REV_NO, F.FILE_ID, coalesce(D.IS_OLD_REVISION, 0) AS IS_OLD_REVISION, I.DOC_NO, I.REV_NO_VALUE, I.USER_REV_NO_VALUE, I.VERSION_NO, I.CLIENT_DOC_NO, I.DOC_STATUS,
I.SPECTER_DISPOSITION, I.EXT_AGENCY_TRN_NO, I.EXT_AGENCY_TRN_RCPT_DATE, L.DOC_ORIGIN_CODE, L.RECEIPT_DETAILS, coalesce(F.IS_CHECKEDOUT, 0) AS IS_CHECKEDOUT
FROM TRANS_DOC_DET D JOIN DOC_INFO I ON I.IDOC_ID = D.IDOC_ID LEFT JOIN DP_LEVEL_DOC L ON L.GENO_KEY = I.GENO_KEY
LEFT JOIN DOC_INFO_REV R ON R.IDOC_ID = D.IDOC_ID AND R.INT_REV_NO = D.INT_REV_NO AND D.IS_OLD_REVISION = 1 LEFT JOIN FILE_INDEX F ON F.FILE_ID = coalesce(R.FILE_ID, I.FILE_ID) WHERE D.TRANS_ID = {0} ORDER BY I.DOC_NO
--#10@CTransmittal.ValidateRelease ValidateRelease (QUERY_GET_ORDER_TRANSMITTAL_TYPES): the settings of transmittal type {0} in project {1}, narrowed by the caller to the fields it reads
SELECT * FROM ORDER_TRANSMITTAL_TYPES WHERE TRANS_TYPE_CODE = '{0}' AND ORDER_ID = {1}
--#3002 DetachTransmittalDocs: document {3} detached from released transmittal {4} is logged under id {0} with the id of the user {1} who detached it and the time {2}
INSERT INTO TRANS_DOC_DET_DEL (ID, DELETED_BY, DELETED_ON, IDOC_ID, TRANS_ID) VALUES ({0}, {1}, {2}, {3}, {4})
--#28@CTransmittal.DetachTransmittalDocs DetachTransmittalDocs: the documents attached from transmittal queue entry {0} (TRANS_DOC_DET.QUEUE_ID), all detached together
SELECT IDOC_ID FROM TRANS_DOC_DET WHERE QUEUE_ID = {0}
--#1004@CTransmittal.DetachTransmittalDocs DetachTransmittalDocs: transmittal queue entry {1} takes the SET list {0} (its status back to CheckIn)
UPDATE TRANS_QUEUE SET {0} WHERE QUEUE_ID = {1}
--#18@CTransmittal.ValidateRelease ValidateRelease (QUERY_GET_ALLOW_DOC_WITH_DUPLICATE_REV_NO): whether transmittal {0} may send a document revision that another transmittal has sent, its type's setting in its project (ORDER_TRANSMITTAL_TYPES.ALLOW_MULT_TRANS_FOR_SAME_DOC_REV; a type updated with no value takes 1, as UpdateProject writes it); no row when the transmittal has no project type
SELECT coalesce(OT.ALLOW_MULT_TRANS_FOR_SAME_DOC_REV, 1) AS ALLOW FROM TRANSMITTAL_MST TM
JOIN ORDER_TRANSMITTAL_TYPES OT ON OT.ORDER_ID = TM.PROJECT_ID AND OT.TRANS_TYPE_CODE = TM.TRANS_TYPE_CODE WHERE TM.TRANS_ID = {0}
--#4@CTransmittal.UpdateTransmittal UpdateTransmittal (REMOVE_TRANSMITTAL_DISTRIBUTIONOPTIONS_FOR_TRANSID): distribution option {1} (its document type) is taken off transmittal {0}
DELETE FROM DISTRIBUTION_OPTION_TRANSMITTAL WHERE TRANS_ID = {0} AND DOC_TYPE = {1}
--#5@CTransmittal.UpdateTransmittal UpdateTransmittal (REMOVE_TRANSMITTAL_DISTRIBUTIONOPTIONS_FOR_TRANSID_DOCTYPE): the distribution option files of document type {1} are taken off transmittal {0}
DELETE FROM TRANSMITTAL_DISTRIBUTION_OPTION_FILES WHERE TRANS_ID = {0} AND DOC_TYPE = {1}
--#6@CTransmittal.UpdateTransmittal UpdateTransmittal (REMOVE_TRANSMITTAL_DISTRIBUTIONOPTIONS_FOR_TRANSID_DOCTYPE_FILEID): the distribution option file {2} of document type {1} is taken off transmittal {0}
DELETE FROM TRANSMITTAL_DISTRIBUTION_OPTION_FILES WHERE TRANS_ID = {0} AND DOC_TYPE = {1} AND FILE_ID = {2}
--#7@CTransmittal.UpdateTransmittal UpdateTransmittal (REMOVE_TRANSMITTAL_DISTRIBUTIONOPTIONS_FOR_TRANSID_DOCTYPE_IDOCID): the distribution option files of document type {1} for document {2} are taken off transmittal {0}
DELETE FROM TRANSMITTAL_DISTRIBUTION_OPTION_FILES WHERE TRANS_ID = {0} AND DOC_TYPE = {1} AND IDOC_ID = {2}
--#8@CTransmittal.UpdateTransmittal UpdateTransmittal (REMOVE_TRANSMITTAL_DISTRIBUTIONOPTIONS_FOR_TRANSID_DOCTYPE_IDOCID_FILEID): the distribution option file {3} of document type {1} for document {2} is taken off transmittal {0}
DELETE FROM TRANSMITTAL_DISTRIBUTION_OPTION_FILES WHERE TRANS_ID = {0} AND DOC_TYPE = {1} AND IDOC_ID = {2} AND FILE_ID = {3}
--#3@CTransmittal.UpdateTransmittal UpdateTransmittal (REMOVE_ATTACHMENT_FROM_TM_ON_ID): the attached file {1} is taken off transmittal {0}
DELETE FROM TRANSMITTAL_ATTACHMENT WHERE TRANS_ID = {0} AND FILE_ID = {1}
--#27@CTransmittal.RemoveTransmittal RemoveTransmittal: the documents of transmittal {0}, to be detached before it is removed
SELECT TRANS_ID, IDOC_ID FROM TRANS_DOC_DET WHERE TRANS_ID = {0} AND IS_DELETED = 0
--#3001@CTransmittal.RemoveTransmittal RemoveTransmittal: the origins (Xchange) transmittal {0} was kept for (TRANS_ORIGIN) are removed with it
DELETE FROM TRANS_ORIGIN WHERE TRANS_ID = {0}
--#2020@CTransmittal.RemoveTransmittal RemoveTransmittal: the acknowledgement attachments of transmittal {0} are removed
DELETE FROM TRANS_ACK_ATTACHMENT WHERE TRANS_ID = {0}
--#2016@CTransmittal.RemoveTransmittal RemoveTransmittal: the files of the distribution options of transmittal {0} are removed
DELETE FROM TRANSMITTAL_DISTRIBUTION_OPTION_FILES WHERE TRANS_ID = {0}
--#2011@CTransmittal.RemoveTransmittal RemoveTransmittal: the distribution options of transmittal {0} are removed
DELETE FROM DISTRIBUTION_OPTION_TRANSMITTAL WHERE TRANS_ID = {0}
--#2007@CTransmittal.RemoveTransmittal RemoveTransmittal: the recipients (To, CC, distribution lists) of transmittal {0} are removed
DELETE FROM TRANS_TO_CC_DL_DET WHERE TRANS_ID = {0}
--#2006@CTransmittal.RemoveTransmittal RemoveTransmittal: the document rows left on transmittal {0} are removed
DELETE FROM TRANS_DOC_DET WHERE TRANS_ID = {0}
--#2008@CTransmittal.RemoveTransmittal RemoveTransmittal: the files attached to transmittal {0} are taken off it
DELETE FROM TRANSMITTAL_ATTACHMENT WHERE TRANS_ID = {0}
