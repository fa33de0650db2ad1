--#17 BZL_GET_USER_PROJECT_CALENDAR (CUtility.GetCalendar): the calendar of the user on the project, which takes precedence ({0} LOGIN_NAME, {1} ORDER_ID; CALENDAR_ID is read)
SELECT CALENDAR_ID FROM ORDER_RESOURCES WHERE LOGIN_NAME = '{0}' AND ORDER_ID = {1}
--#16 BZL_GET_USER_CALENDAR (CUtility.GetCalendar): the user's own calendar, read when the project gives none ({0} LOGIN_NAME; CALENDAR_ID is read)
SELECT CALENDAR_ID FROM USER_MSTR WHERE LOGIN_NAME = '{0}'
--#12 BZL_GET_CALENDAR_DETAIL_OF_THE_DAY (CUtility.GetCalendarDetailsOfTheDay): the day {0} (yyyy/MM/dd) of the system's calendar (SYS_CONFIG), for a user with no calendar of his own; the day keeps no start or end of work apart from its DAY_START_TIME and DAY_END_TIME, so START_TIME and END_TIME are empty
SELECT C.*, NULL::timestamp AS START_TIME, NULL::timestamp AS END_TIME FROM CALENDAR_DETAILS C JOIN SYS_CONFIG S ON S.CALENDAR_ID = C.CALENDAR_ID WHERE C.CALENDAR_DATE = '{0}'::date
--#13 BZL_GET_CALENDAR_DETAILS_ON_THE_DAY (CUtility.GetCalendarDetailsOfTheDay): the day {1} (yyyy/MM/dd) of calendar {0}, as #12
SELECT C.*, NULL::timestamp AS START_TIME, NULL::timestamp AS END_TIME FROM CALENDAR_DETAILS C WHERE C.CALENDAR_ID = {0} AND C.CALENDAR_DATE = '{1}'::date
