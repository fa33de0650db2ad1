--#59 fn_GetActivityLimitInfo: the time limits of activity {0}, per discipline
SELECT ACTIVITY_ID, DISPLN_CODE, MODE, TIMELOG_LIMIT_INTERVAL, TIME_SPAN_FROM, TIME_SPAN_TO FROM TSHT_ACTIVITY_LIMITS WHERE ACTIVITY_ID = {0}
--#8@CProjects the users among a list of login names ({0}: the quoted login names, comma separated); ValidateManageResource compares COUNT with the number it adds
SELECT COUNT(*) AS "COUNT" FROM USER_MSTR WHERE LOGIN_NAME IN ({0})
--#48@CProjects the calendars among a list of calendar ids ({0}: comma separated); ValidateManageResource compares COUNT with the number of distinct ids given
SELECT COUNT(*) AS "COUNT" FROM CALENDAR_MASTER WHERE CALENDAR_ID IN ({0})
