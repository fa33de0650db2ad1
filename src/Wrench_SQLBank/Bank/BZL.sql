--#17 BZL_GET_USER_PROJECT_CALENDAR (CUtility.GetCalendar): the calendar of the user on the project, which takes precedence ({0} LOGIN_NAME, {1} ORDER_ID; CALENDAR_ID is read)
SELECT CALENDAR_ID FROM ORDER_RESOURCES WHERE LOGIN_NAME = '{0}' AND ORDER_ID = {1}
--#16 BZL_GET_USER_CALENDAR (CUtility.GetCalendar): the user's own calendar, read when the project gives none ({0} LOGIN_NAME; CALENDAR_ID is read)
SELECT CALENDAR_ID FROM USER_MSTR WHERE LOGIN_NAME = '{0}'
