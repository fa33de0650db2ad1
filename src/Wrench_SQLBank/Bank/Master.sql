--#20004 USER_NAME_AVAIL_QRY: the user holding a login name, active or not
SELECT USER_ID, LOGIN_NAME, USERDISABLED, IS_DELETED FROM USER_MSTR WHERE upper(LOGIN_NAME) = upper('{0}')
--#20020 GET_LOGIN_ORIGIN_DET: an origin and its type
SELECT ORIGIN_ID, ORIGIN, ORIGIN_NAME FROM ORIGIN WHERE ORIGIN_ID = {0}
--#20048 GET_USER_NAME_WITH_ID: the users of a user name ({0}, quotes doubled), other than user {1} when given
SELECT USER_ID, USER_NAME, USERDISABLED FROM USER_MSTR WHERE upper(USER_NAME) = upper('{0}') AND isnull(IS_DELETED, 0) = 0 AND ('{1}' = '' OR CAST(USER_ID AS varchar) <> '{1}')
