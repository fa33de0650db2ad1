--#44 the custom property fields (characteristics) of object type {0} with their list type
SELECT CHAR_ID, LOV_TYPE FROM CUSTOM_CHAR_MSTR WHERE CHAR_ID IN (SELECT CC.CHAR_ID FROM CUSTOM_CLASS_CHAR_MSTR CC
JOIN CUSTOM_OBJ_TYPE_CLASS_LINK L ON L.CLASS_ID = CC.CLASS_ID WHERE L.OBJ_TYPE = {0})
--#11 GetCR (UpdateCR): the change request header of CR id {0}
SELECT CR_ID, CR_REF_NO, CR_CATEGORY, STATUS, ORDER_ID, REMARKS, CREATED_BY FROM CR_MST WHERE CR_ID = {0}
--#12 UpdateChangeRequest (UpdateCR): sets the header columns of SET list {0} on CR id {1}
UPDATE CR_MST SET {0} WHERE CR_ID = {1}
--#16 DeleteCRObjResource (UpdateCR): removes user {2} from object {1} of CR id {0} (a resource of operation 2)
DELETE FROM CR_OBJECT_RESOURCES WHERE CR_ID = {0} AND CR_OBJ_ID = {1} AND USER_ID = {2}
--#48 GET_CR_DETAILS_FOR_VALIDATIONS (ValidateUpdateCR): owner and project of CR id {0}
SELECT CR_ID, CREATED_BY, ORDER_ID, STATUS FROM CR_MST WHERE CR_ID = {0}
--#2@CChangeManagement.FlushCRWorkflow FLUSH_CR (FlushCRWorkflow): sets the columns of SET list {0} (STATUS, SUBMITTED_ON, SUBMITTED_BY) on CR id {1}
UPDATE CR_MST SET {0} WHERE CR_ID = {1}
--#3@CChangeManagement.FlushCRWorkflow GetCRInfo (ValidateSubmitCR): the header of CR id {0} (STATUS, CR_CATEGORY, CREATED_BY)
SELECT CR_ID, CR_REF_NO, CR_CATEGORY, STATUS, ORDER_ID, CREATED_BY FROM CR_MST WHERE CR_ID = {0}
--#1@CChangeManagement.FlushCRWorkflow CHECK_CR_WO (ValidateSubmitCR): objects of CR id {0} that another submitted, still open change request holds (submitted: not new 0; open: not closed 6, completed 4 or rejected 18)
SELECT O.CR_OBJ_ID, O.OBJECT_ID, O.OBJECT_TYPE, X.CR_ID FROM CR_OBJECTS O JOIN CR_OBJECTS X ON X.OBJECT_ID = O.OBJECT_ID
AND X.OBJECT_TYPE = O.OBJECT_TYPE AND X.CR_ID <> O.CR_ID JOIN CR_MST M ON M.CR_ID = X.CR_ID WHERE O.CR_ID = {0} AND coalesce(M.STATUS, 0) NOT IN (0, 6, 4, 18)
--#5@CChangeManagement.FlushCRWorkflow GetCRObjectsList (ValidateSubmitCR): how many document objects of CR id {0} are checked out
SELECT count(*) AS CHECKEDOUT_COUNT FROM CR_OBJECTS O JOIN FILE_INDEX F ON F.FILE_ID = O.OBJECT_ID
WHERE O.CR_ID = {0} AND O.OBJECT_TYPE = 0 AND F.IS_CHECKEDOUT = 1
--#4@CChangeManagement.FlushCRWorkflow GetCRObjects (ValidateSubmitCR): the objects of CR id {0} with their next revision (the caller picks its fields)
SELECT OBJECT_ID, OBJECT_TYPE, OBJECT_NAME, OBJECT_STATUS, OBJECT_NEXT_REVISION, OBJECT_CHECK_OUT_STATUS, NEXT_USER_REV_NO_VALUE,
NEXT_USER_REV_NO_INDEX FROM (SELECT O.OBJECT_ID, O.OBJECT_TYPE, CAST(O.OBJECT_ID AS varchar(100)) AS OBJECT_NAME, O.OBJECT_STATUS,
coalesce(O.NEXT_LCS_CODE, O.NEXT_USER_REV_NO_VALUE) AS OBJECT_NEXT_REVISION, 0 AS OBJECT_CHECK_OUT_STATUS,
O.NEXT_USER_REV_NO_VALUE, O.NEXT_USER_REV_NO_INDEX FROM CR_OBJECTS O WHERE O.CR_ID = {0}) CRO
--#6@CChangeManagement.FlushCRWorkflow GetCRTypeCategoryUsages (ValidateSubmitCR): the category {0} of the change request with its usage setting APPROVE_CR_WITHOUT_SUBMISSION
SELECT CATEGORY_ID, CATEGORY_NAME, APPROVE_CR_WITHOUT_SUBMISSION FROM CR_CATEGORY_MSTR WHERE CATEGORY_ID = {0}::int
--#20236 CHANGE_REQUEST.ID (ValidateRevokeRequest): the status of CR id {0}
SELECT CR_ID, STATUS FROM CR_MST WHERE CR_ID = {0}::int
--#20237 CHANGE_REQUEST.STATUS_GET (ValidateRevokeRequest): request {1} of CR id {0} with its status and the object it is on
SELECT R.REQUEST_ID, R.REQUEST_STATUS, O.OBJECT_TYPE, O.OBJECT_ID FROM CR_REQUESTS R JOIN CR_OBJECTS O ON O.CR_OBJ_ID = R.CR_OBJ_ID
WHERE R.CR_ID = {0}::int AND R.REQUEST_ID = {1}::int
--#20238 CHANGE_REQUEST.OBJECT_CHECKOUT_STATUS_GET (ValidateRevokeRequest): the object of request {1} of CR id {0} and whether its file is checked out (IS_CHECKEDOUT; documents only)
SELECT O.OBJECT_ID, O.OBJECT_TYPE, coalesce(F.IS_CHECKEDOUT, 0) AS IS_CHECKEDOUT FROM CR_REQUESTS R JOIN CR_OBJECTS O ON O.CR_OBJ_ID = R.CR_OBJ_ID
LEFT JOIN DOC_INFO D ON O.OBJECT_TYPE = 0 AND D.IDOC_ID = O.OBJECT_ID LEFT JOIN FILE_INDEX F ON F.FILE_ID = D.FILE_ID WHERE R.CR_ID = {0}::int AND R.REQUEST_ID = {1}::int
--#20239 CHANGE_REQUEST.REQUEST_UPDATE (RevokeRequest): sets the SET list {0} (REQUEST_STATUS, REVOKED_ON/BY/REMARKS) on request {2} of CR id {1}, as AcceptRequest's #1004
UPDATE CR_REQUESTS SET {0} WHERE CR_ID = {1}::int AND REQUEST_ID = {2}::int
--#20240 CHANGE_REQUEST.OBJECTS_DELETE (RevokeRequest): the same SET list {0} on the object row of request {2} of CR id {1}, as AcceptRequest's #1005 (the caller gives it the update's parameters)
UPDATE CR_OBJECTS SET {0} WHERE CR_ID = {1}::int AND CR_OBJ_ID IN (SELECT CR_OBJ_ID FROM CR_REQUESTS WHERE CR_ID = {1}::int AND REQUEST_ID = {2}::int)
--#2@CChangeManagement.RejectRequest SEL_CRVALIDATE (ValidateRejectRequest): the category and status of CR id {0}
SELECT CR_ID, CR_CATEGORY, STATUS FROM CR_MST WHERE CR_ID = {0}::int
--#3@CChangeManagement.RejectRequest SEL_CRVALIDATE1 (ValidateRejectRequest): request {1} of CR id {0} with its status and the object it is on
SELECT R.REQUEST_ID, R.REQUEST_STATUS, O.OBJECT_TYPE, O.OBJECT_ID FROM CR_REQUESTS R JOIN CR_OBJECTS O ON O.CR_OBJ_ID = R.CR_OBJ_ID
WHERE R.CR_ID = {0}::int AND R.REQUEST_ID = {1}::int
--#1@CChangeManagement.RejectRequest GET_REQUEST_UNITS (ValidateRejectRequest): the object (unit) of request {1} of CR id {0} and whether its file is checked out (IS_CHECKEDOUT; documents only)
SELECT O.CR_OBJ_ID, O.OBJECT_ID, O.OBJECT_TYPE, coalesce(F.IS_CHECKEDOUT, 0) AS IS_CHECKEDOUT FROM CR_REQUESTS R JOIN CR_OBJECTS O ON O.CR_OBJ_ID = R.CR_OBJ_ID
LEFT JOIN DOC_INFO D ON O.OBJECT_TYPE = 0 AND D.IDOC_ID = O.OBJECT_ID LEFT JOIN FILE_INDEX F ON F.FILE_ID = D.FILE_ID WHERE R.CR_ID = {0}::int AND R.REQUEST_ID = {1}::int
--#60@CChangeManagement.RejectRequest UPDATE_REJECTREQUEST (RejectRequest): sets the rejection columns of SET list {0} on request {2} of CR id {1}
UPDATE CR_REQUESTS SET {0} WHERE CR_ID = {1}::int AND REQUEST_ID = {2}::int
--#61@CChangeManagement.RejectRequest UPDATE_RUPROCESSREJECT (RejectRequest): sets the same SET list {0} on the object (unit) row of request {2} of CR id {1}
UPDATE CR_OBJECTS SET {0} WHERE CR_ID = {1}::int AND CR_OBJ_ID IN (SELECT CR_OBJ_ID FROM CR_REQUESTS WHERE CR_ID = {1}::int AND REQUEST_ID = {2}::int)
--#1004 AcceptRequest: sets the acceptance columns of SET list {0} (REQUEST_STATUS, ACCEPTED_BY/ON/REMARKS) on request {2} of CR id {1}
UPDATE CR_REQUESTS SET {0} WHERE CR_ID = {1}::int AND REQUEST_ID = {2}::int
--#1005 AcceptRequest: sets the same SET list {0} on the object row of request {2} of CR id {1}, as RejectRequest's #61
UPDATE CR_OBJECTS SET {0} WHERE CR_ID = {1}::int AND CR_OBJ_ID IN (SELECT CR_OBJ_ID FROM CR_REQUESTS WHERE CR_ID = {1}::int AND REQUEST_ID = {2}::int)
--#18 CR_LIST (GetCRList): the change requests with their header columns, {0} the caller's filter condition (empty or " AND (...)"), {1} the further columns the caller asks (empty or ",COLUMNS")
SELECT CR_ID, CR_REF_NO, CR_CATEGORY, CR_MODE, STATUS, ORDER_ID, REMARKS, EXPECTED_COMP_DATE, CREATED_BY, CREATED_ON,
LAST_EDITED_BY, LAST_EDITED_ON {1} FROM CR_MST WHERE 1 = 1 {0} ORDER BY CR_ID
--#17 (ValidateUpdateCR): object {0} added to a change request, when it is in project {1}: a document of the project (DOC_INFO) or a part of it (PART_ORDER)
SELECT IDOC_ID AS OBJECT_ID FROM DOC_INFO WHERE IDOC_ID = {0}::int AND ORDER_ID = {1}::int
UNION SELECT PART_ID FROM PART_ORDER WHERE PART_ID = {0}::int AND ORDER_ID = {1}::int
--#51@CChangeManagement.AcceptRequest SendMail: the change-request-level recipients of CR id {0} (USER_ID): its creator and its submitter ({1}, the change request's object type code, not used)
SELECT U.USER_ID FROM CR_MST C JOIN USER_MSTR U ON upper(U.LOGIN_NAME) = upper(C.CREATED_BY) WHERE C.CR_ID = {0}
UNION SELECT C.SUBMITTED_BY FROM CR_MST C WHERE C.CR_ID = {0} AND C.SUBMITTED_BY > 0
--#45@CChangeManagement.AcceptRequest SendMail: the users of the objects of CR id {0} (CR_OBJECT_RESOURCES) with their objects, narrowed by the caller's condition {2} (empty or " AND CRO.…"); OBJS is the caller's column for each user's object list ({1} not used)
SELECT R.USER_ID, CRO.OBJECT_ID, CRO.CR_OBJ_ID, CRO.OBJECT_STATUS, CAST('' AS varchar(4000)) AS OBJS
FROM CR_OBJECT_RESOURCES R JOIN CR_OBJECTS CRO ON CRO.CR_OBJ_ID = R.CR_OBJ_ID WHERE R.CR_ID = {0} {2}
