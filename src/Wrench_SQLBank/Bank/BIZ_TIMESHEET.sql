--#89 ValidateApproveTimeRequest: the time requests {0} with their user, status and project (0 when none)
SELECT R.REQUEST_ID, R.USER_ID, U.LOGIN_NAME, R.STATUS, COALESCE(CAST(NULLIF(R.ORDER_ID, '') AS integer), 0) AS ORDER_ID, R.REMARKS, R.START_TIME, R.END_TIME, R.DURATION
FROM TSHT_REQUEST R JOIN USER_MSTR U ON U.USER_ID = R.USER_ID WHERE R.REQUEST_ID IN ({0})
--#103 ValidateApproveTimeRequest: the over-time approvers (user ids) the projects of time requests {0} name
SELECT R.REQUEST_ID, CAST(A.APPROVER AS integer) AS TIME_SHEET_OVER_TIME_APPROVER FROM TSHT_REQUEST R
    JOIN ORDER_MASTER S ON S.ORDER_ID = CAST(NULLIF(R.ORDER_ID, '') AS integer)
    CROSS JOIN LATERAL unnest(string_to_array(S.TIME_SHEET_OVER_TIME_APPROVER, ',')) AS A(APPROVER)
WHERE R.REQUEST_ID IN ({0}) AND trim(A.APPROVER) <> ''
--#1011 CancelTimesheet: sets {0} on the time logs {1}
UPDATE TSHT_TIME_LOGS SET {0} WHERE TL_ID IN ({1})
