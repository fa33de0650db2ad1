--#212 GetActivityMasterDetails ACTIVITY_MASTER: the activities, {0} " AND ACTIVITY_ID IN(...)"
SELECT ACTIVITY_ID, ACTIVITY_CODE, ACTIVITY_DESCRIPTION, IS_ACTIVE FROM TSHT_ACTIVITY_MASTER WHERE 1 = 1 {0}
--#213 GetActivityMasterDetails ACTIVITY_DETAILS: their sub-activities
SELECT ACTIVITY_ID, SUB_ACTIVITY_ID, SUB_ACTIVITY_DESCRIPTION FROM TSHT_ACTIVITY_DETAILS WHERE coalesce(IS_DELETED, 0) = 0 {0} ORDER BY SUB_ACTIVITY_ID
--#214 GetActivityMasterDetails ACTIVITY_DISCIPLINE: their disciplines
SELECT ACTIVITY_ID, DISCPLINE_CODE FROM TSHT_ACTIVITY_DISCIPLINE WHERE coalesce(IS_DELETED, 0) = 0 {0}
--#215 GetActivityMasterDetails ACTIVITY_ORDER_TYPE: their project types
SELECT ACTIVITY_ID, ORDER_TYPE_ID FROM TSHT_ACTIVITY_ORDER_TYPE WHERE coalesce(IS_DELETED, 0) = 0 {0}
--#216 GetActivityMasterDetails ACTIVITY_WORKFLOW: their workflow stages
SELECT ACTIVITY_ID, WF_TEAM_ID, STAGE_ID FROM TSHT_ACTIVITY_WORKFLOW WHERE coalesce(IS_DELETED, 0) = 0 {0}
--#1@CProjects.ManageTimeSheetBookingCodeLink ManageTimeSheetBookingCodeLink (SQL_10 BOOKINGCODEROLEDELINK): removes role {1} from code-origin link {0}
DELETE FROM ORDER_TIMELOG_BOOKINGCODE_ROLE_DTL WHERE BOOKING_CODE_ORIGIN_ID = {0} AND GROUP_CODE = {1}
--#2@CProjects.ManageTimeSheetBookingCodeLink ManageTimeSheetBookingCodeLink (SQL_1 TIMELOG_BOOKINGCODEORIGINBC_GETDETAIL): the links of booking codes {0} to origins {1} with their activities
SELECT O.BOOKING_CODE_ORIGIN_ID, O.BOOKING_CODE_ID, O.ORIGIN_ID, A.ACTIVITY_ID FROM ORDER_TIMELOG_BOOKINGCODE_ORIGIN O
    LEFT JOIN ORDER_TIMELOG_BOOKINGCODE_ACTIVITY_DTL A ON A.BOOKING_CODE_ORIGIN_ID = O.BOOKING_CODE_ORIGIN_ID
WHERE O.BOOKING_CODE_ID IN ({0}) AND O.ORIGIN_ID IN ({1})
--#3@CProjects.ManageTimeSheetBookingCodeLink ManageTimeSheetBookingCodeLink (SQL_4 TIMELOG_BOOKINGCODEORIGINBC): the links of booking codes {0} to origins {1} with their roles
SELECT O.BOOKING_CODE_ORIGIN_ID, O.BOOKING_CODE_ID, O.ORIGIN_ID, R.GROUP_CODE FROM ORDER_TIMELOG_BOOKINGCODE_ORIGIN O
    LEFT JOIN ORDER_TIMELOG_BOOKINGCODE_ROLE_DTL R ON R.BOOKING_CODE_ORIGIN_ID = O.BOOKING_CODE_ORIGIN_ID
WHERE O.BOOKING_CODE_ID IN ({0}) AND O.ORIGIN_ID IN ({1})
--#4@CProjects.ManageTimeSheetBookingCodeLink ManageTimeSheetBookingCodeLink (SQL_6 BOOKINGCODEDISCIPLINELINK_BOOKINGCODEACTIVITYLINK): removes the activities of code-origin links {0}
DELETE FROM ORDER_TIMELOG_BOOKINGCODE_ACTIVITY_DTL WHERE BOOKING_CODE_ORIGIN_ID IN ({0})
--#5@CProjects.ManageTimeSheetBookingCodeLink ManageTimeSheetBookingCodeLink (SQL_7 BOOKINGCODEDISCIPLINELINK): removes the code-origin links {0}
DELETE FROM ORDER_TIMELOG_BOOKINGCODE_ORIGIN WHERE BOOKING_CODE_ORIGIN_ID IN ({0})
--#6@CProjects.ManageTimeSheetBookingCodeLink ManageTimeSheetBookingCodeLink (SQL_8 BOOKINGCODEDISCIPLINELINK_BOOKINGCODEROLELINK): removes the roles of code-origin links {0}
DELETE FROM ORDER_TIMELOG_BOOKINGCODE_ROLE_DTL WHERE BOOKING_CODE_ORIGIN_ID IN ({0})
--#7@CProjects.ManageTimeSheetBookingCodeLink ManageTimeSheetBookingCodeLink (SQL_9 BOOKINGCODEACTIVITYDELINK): removes activity {1} from code-origin link {0}
DELETE FROM ORDER_TIMELOG_BOOKINGCODE_ACTIVITY_DTL WHERE BOOKING_CODE_ORIGIN_ID = {0} AND ACTIVITY_ID = {1}
--#1001 updates a document's current record ({0} set statement, {1} IDOC_ID)
UPDATE DOC_INFO SET {0} WHERE IDOC_ID = {1}
--#1017 updates an older revision of a document ({0} set statement, {1} IDOC_ID, {2} INT_REV_NO)
UPDATE DOC_INFO_REV SET {0} WHERE IDOC_ID = {1} AND INT_REV_NO = {2}
--#1007 updates a file ({0} set statement, {1} FILE_ID)
UPDATE FILE_INDEX SET {0} WHERE FILE_ID = {1}
--#1004 updates the correspondence of a document ({0} set statement, {1} IDOC_ID)
UPDATE DOC_CORRESPONDENCE SET {0} WHERE IDOC_ID = {1}
--#1033 the correspondence of a document takes the document's description as its subject ({0} IDOC_ID)
UPDATE DOC_CORRESPONDENCE C SET MAIL_SUBJECT = D.DOC_DESCRIPTION FROM DOC_INFO D WHERE D.IDOC_ID = C.IDOC_ID AND C.IDOC_ID = {0}
--#1009 the document's title where it is attached to documents and other objects ({0} set statement of DESCRIPTION, {1} IDOC_ID of the attached document)
UPDATE DOC_INFO_ASSO SET {0} WHERE DOC_ID_ASSO = {1}
--#257 the outside addresses a document's correspondence was sent to that are not yet in the login's address book ({0} CORR_ID, {1} login name)
SELECT R.RECIPIENTS AS EMAIL_ADDRESS FROM CORRESPONDENCE_EXT_RECIPIENTS R WHERE R.CORR_ID = {0}::numeric AND R.RECIPIENTS IS NOT NULL
AND NOT EXISTS (SELECT 1 FROM EMAIL_ADDRESS_BOOK_MST B WHERE upper(B.EMAIL_ADDRESS) = upper(R.RECIPIENTS) AND B.OBJECT_ID = {1}::text)
--#407 where a correspondence came from ({0} CORR_ID)
SELECT CORR_ID, IDOC_ID, CORR_SOURCE FROM DOC_CORRESPONDENCE WHERE CORR_ID = {0}
--#4@CTender.ValidateTenderProperties TenderByProps (ValidateTenderProperties): tender {0} at its latest revision with its project, status, category and bid dates
SELECT T.TENDER_ID, T.ORDER_ID, T.TENDER_STATUS, T.CATEGORY, T.BID_SUBMISSION_DATE, T.BID_OPENING_DATE, T.BID_START_DATE, T.BID_END_DATE FROM TENDER_DTL T WHERE T.TENDER_ID = {0} ORDER BY T.INT_REV_NO DESC LIMIT 1
--#5@CTender.ValidateTenderProperties TenderInByRef (ValidateTenderProperties): the other tenders of project {0} (not tender {1}) with reference {2} in category {3}
SELECT T.TENDER_ID FROM TENDER_DTL T WHERE T.ORDER_ID = {0} AND T.TENDER_ID <> {1} AND T.TENDER_REF_NO = {2} AND T.CATEGORY = {3}
--#3@CTender.ValidateTenderProperties SelectTenderSpecialisation (ValidateTenderProperties): how many specialisations tender {0} holds
SELECT COUNT(*) AS "COUNT" FROM TENDER_SPECIALISATION WHERE TENDER_ID = {0}
--#47@CDocument.UpdateDocument UpdateDocument (LCS history of a changed user revision): the life-cycle revision counter document {0} has reached in user revision series {1} (none: NULL)
SELECT max(INT_LCS_REV_NO) AS INT_LCS_REV_NO FROM DOC_LCS_HISTORY WHERE IDOC_ID = {0} AND USER_REV_SERIES_ID = {1}
--#209@CDocument.UpdateDocument UpdateDocument (LCS history of a changed user revision): the user revision counter of document {0}, which the history entry takes plus one and the document plus two
SELECT INT_USER_REV_NO FROM DOC_INFO WHERE IDOC_ID = {0}
--#2044@CDocument.UpdateDocument UpdateDocument: the users (internal recipients) of correspondence {0} removed, before the recipients given are written
DELETE FROM CORRESPONDENCE_RECIPIENTS WHERE CORR_ID = {0}
--#2045@CDocument.UpdateDocument UpdateDocument: the parties (external recipients) of correspondence {0} removed, before the recipients given are written
DELETE FROM CORRESPONDENCE_EXT_RECIPIENTS WHERE CORR_ID = {0}
--#6@CDocument.CreateDocUserOriginAccess_sae CheckDocEscalation (a document, DocTypes.DOCUMENT, as Revise asks access allowed on revise): the origins that shared the file of the revision the document left and do not share its current file yet, to be given it with the same share type ({0} IDOC_ID, {1} user id)
SELECT D.FILE_ID, O.ORIGIN_ID, O.SHARE_TYPE FROM DOC_INFO D JOIN DOC_INFO_REV R ON R.IDOC_ID = D.IDOC_ID AND R.INT_REV_NO = D.INT_REV_NO - 1 AND R.IS_DELETED = 0
JOIN FILE_ORIGIN O ON O.FILE_ID = R.FILE_ID WHERE D.IDOC_ID = {0} AND D.FILE_ID IS NOT NULL AND NOT EXISTS (SELECT 1 FROM FILE_ORIGIN X WHERE X.FILE_ID = D.FILE_ID AND X.ORIGIN_ID = O.ORIGIN_ID)
--#1@CDocument.CreateDocUserOriginAccess_sae AddFileOriginDocument: the origin of the user (by login name) is given the document's current file as its owner (Origin.ShareType.BPO 1), once ({0} IDOC_ID, {1} login name, {2} the document id the caller reserves, which no column here keeps)
INSERT INTO FILE_ORIGIN (FILE_ID, ORIGIN_ID, SHARE_TYPE, SHARED_ON, SHARED_BY) SELECT D.FILE_ID, U.ORIGIN_ID, 1, getdate(), U.USER_ID FROM DOC_INFO D JOIN USER_MSTR U ON U.LOGIN_NAME = '{1}'
WHERE D.IDOC_ID = {0} AND D.FILE_ID IS NOT NULL AND U.ORIGIN_ID IS NOT NULL AND NOT EXISTS (SELECT 1 FROM FILE_ORIGIN X WHERE X.FILE_ID = D.FILE_ID AND X.ORIGIN_ID = U.ORIGIN_ID)
