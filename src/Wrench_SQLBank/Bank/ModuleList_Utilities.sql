--#3 GetDurationDayCount: the days of calendar {0} in status {1} (1 working) from {2} to {3}
SELECT COUNT(*) AS DAY_COUNT FROM CALENDAR_DETAILS WHERE CALENDAR_ID = {0} AND DAY_STATUS = {1} AND CALENDAR_DATE BETWEEN '{2}'::date AND '{3}'::date
--#4 GetDurationNextDate: the next {3} days of calendar {0} in status {1} after {2}, in date order (the last is the end date)
SELECT CALENDAR_DATE FROM CALENDAR_DETAILS WHERE CALENDAR_ID = {0} AND DAY_STATUS = {1} AND CALENDAR_DATE > '{2}'::date ORDER BY CALENDAR_DATE LIMIT {3}
--#5 GetDurationPreviousDate: the {3} days of calendar {0} in status {1} before {2}, the nearest first (the last is the start date)
SELECT CALENDAR_DATE FROM CALENDAR_DETAILS WHERE CALENDAR_ID = {0} AND DAY_STATUS = {1} AND CALENDAR_DATE < '{2}'::date ORDER BY CALENDAR_DATE DESC LIMIT {3}
