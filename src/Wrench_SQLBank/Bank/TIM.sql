--#89 RejectTimeRequest: the time requests {0} with their user, status and project (0 when none)
SELECT R.REQUEST_ID, R.USER_ID, U.LOGIN_NAME, R.STATUS, COALESCE(CAST(NULLIF(R.ORDER_ID, '') AS integer), 0) AS ORDER_ID, R.REMARKS, R.START_TIME, R.END_TIME, R.DURATION
FROM TSHT_REQUEST R JOIN USER_MSTR U ON U.USER_ID = R.USER_ID WHERE R.REQUEST_ID IN ({0})
--#1010 RejectTimeRequest: sets status {1} on time request {0}
UPDATE TSHT_REQUEST SET STATUS = {1} WHERE REQUEST_ID = {0}
