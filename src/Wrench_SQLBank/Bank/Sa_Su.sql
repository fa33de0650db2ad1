--#283 ValidateCreateMinutes (CMeeting.ValidateCreateMinutes): the users among the login names {0} (N-quoted literals, comma separated) given as a minute's actionees or non-invitees
SELECT USER_ID, LOGIN_NAME FROM USER_MSTR WHERE LOGIN_NAME IN ({0})
--#105 ValidateCreateMinutes (CMeeting.ValidateCreateMinutes): the users among the ids {0} (comma separated) given as a minute's escalation users
SELECT USER_ID, LOGIN_NAME FROM USER_MSTR WHERE USER_ID IN ({0})
