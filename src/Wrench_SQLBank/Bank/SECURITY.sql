--#70 the working day that ends a duration: the {5}th working day of calendar {1} counted from {0} ({3}: forward, ASC; backward, DESC)
SELECT CALENDAR_DATE FROM (SELECT CALENDAR_DATE, row_number() OVER (ORDER BY CALENDAR_DATE {4}) AS DAY_NO FROM CALENDAR_DETAILS
WHERE CALENDAR_ID = {1} AND DAY_STATUS = 1 AND CALENDAR_DATE {3} date '{0}') D WHERE DAY_NO >= {5} ORDER BY DAY_NO LIMIT 1
