--#4 CanSubmitTimeSheet (GetCalendarId): the calendar of login {0} (no date from which it holds is kept, WITH_VALID_FROM is empty)
SELECT CALENDAR_ID, NULL::timestamp AS WITH_VALID_FROM FROM USER_MSTR WHERE LOGIN_NAME = '{0}'
