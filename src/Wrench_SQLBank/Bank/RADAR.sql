--#51 ValidateSubmitTimeSheet: the calendar of login {0}
SELECT CALENDAR_ID FROM USER_MSTR WHERE LOGIN_NAME = '{0}'
