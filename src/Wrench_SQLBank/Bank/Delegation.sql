--#20137 ManageDelegation (cancel before it starts): the delegates of delegation {0} go
DELETE FROM DELEGATION_RESOURCE_DTL WHERE DELEGATION_ID = {0}
--#20138 ManageDelegation (cancel before it starts): the objects delegation {0} was limited to go
DELETE FROM DELEGATION_FILTER_OBJECTS WHERE DELEGATION_ID = {0}
--#20139 ManageDelegation (cancel before it starts): delegation {0} goes
DELETE FROM DELEGATION_REQUEST WHERE DELEGATION_ID = {0}
--#20140 the delegation {0} as it is stored (status, item, the user who delegates, dates, who made it)
SELECT DELEGATION_ID, DELEGATION_ITEM_ID, FROM_USER, FROM_DATE, TO_DATE, STATUS, COMMENTS, IS_ACTION, IS_INFORMATION, IS_FORWARD,
    CREATED_BY, CREATED_ON, LAST_EDITED_BY, LAST_EDITED_ON, CANCELLED_BY, CANCELLED_ON
FROM DELEGATION_REQUEST WHERE DELEGATION_ID = {0}
--#20141 the delegates of delegation {0} (USER_ID second, as the callers read it)
SELECT D.DELEGATION_ID, D.USER_ID, U.LOGIN_NAME, U.USER_NAME
FROM DELEGATION_RESOURCE_DTL D JOIN USER_MSTR U ON U.USER_ID = D.USER_ID
WHERE D.DELEGATION_ID = {0} ORDER BY U.LOGIN_NAME
--#20142 a delegation is changed ({0} the SET list, {1} delegation id)
UPDATE DELEGATION_REQUEST SET {0} WHERE DELEGATION_ID = {1}
--#20143 ManageDelegation: delegate {1} is taken off delegation {0}
DELETE FROM DELEGATION_RESOURCE_DTL WHERE DELEGATION_ID = {0} AND USER_ID = {1}
--#20144 ManageDelegation: object {2} of type {1} is taken off the objects delegation {0} is limited to
DELETE FROM DELEGATION_FILTER_OBJECTS WHERE DELEGATION_ID = {0} AND OBJECT_TYPE = {1} AND OBJECT_ID = {2}
--#20145 the objects delegation {0} is limited to (OBJECT_TYPE second, OBJECT_ID third, as the callers read them)
SELECT DELEGATION_ID, OBJECT_TYPE, OBJECT_ID FROM DELEGATION_FILTER_OBJECTS WHERE DELEGATION_ID = {0} ORDER BY OBJECT_TYPE, OBJECT_ID
--#20146 ValidateManageDelegation: delegate {0} has delegated his own work (a pending delegation other than {3}) in the period {1} to {2}
SELECT DELEGATION_ID FROM DELEGATION_REQUEST
WHERE FROM_USER = {0} AND STATUS = 9 AND DELEGATION_ID <> {3}
    AND CAST(FROM_DATE AS date) <= CAST('{2}' AS date) AND CAST(TO_DATE AS date) >= CAST('{1}' AS date)
--#20147 ValidateManageDelegation: user {0} already delegates item {1} (or every item, {6}) for project {2} (or for all projects) in the period {3} to {4}, other than delegation {5}
SELECT R.DELEGATION_ID FROM DELEGATION_REQUEST R
WHERE R.FROM_USER = {0} AND R.STATUS = 9 AND R.DELEGATION_ID <> {5} AND R.DELEGATION_ITEM_ID IN ({1}, {6})
    AND CAST(R.FROM_DATE AS date) <= CAST('{4}' AS date) AND CAST(R.TO_DATE AS date) >= CAST('{3}' AS date)
    AND (NOT EXISTS (SELECT 1 FROM DELEGATION_FILTER_OBJECTS F WHERE F.DELEGATION_ID = R.DELEGATION_ID AND F.OBJECT_TYPE = 5)
        OR EXISTS (SELECT 1 FROM DELEGATION_FILTER_OBJECTS F WHERE F.DELEGATION_ID = R.DELEGATION_ID AND F.OBJECT_TYPE = 5 AND F.OBJECT_ID = {2}))
--#20148 ValidateManageDelegation: user {0} already delegates some item in the period {1} to {2}, other than delegation {3} (a delegation of every item)
SELECT DELEGATION_ID FROM DELEGATION_REQUEST
WHERE FROM_USER = {0} AND STATUS = 9 AND DELEGATION_ID <> {3}
    AND CAST(FROM_DATE AS date) <= CAST('{2}' AS date) AND CAST(TO_DATE AS date) >= CAST('{1}' AS date)
--#20149 ValidateManageDelegation: user {0} already delegates item {1} (or every item, {5}) in the period {2} to {3}, other than delegation {4}
SELECT DELEGATION_ID FROM DELEGATION_REQUEST
WHERE FROM_USER = {0} AND STATUS = 9 AND DELEGATION_ID <> {4} AND DELEGATION_ITEM_ID IN ({1}, {5})
    AND CAST(FROM_DATE AS date) <= CAST('{3}' AS date) AND CAST(TO_DATE AS date) >= CAST('{2}' AS date)
--#20150 the work handed on under delegation {0} while it ran (the status sheet mailed when it ends)
SELECT H.OBJECT_TYPE, H.OBJECT_ID, U.LOGIN_NAME AS DELEGATED_TO, H.DELEGATED_ON
FROM DELEGATION_HISTORY H LEFT JOIN USER_MSTR U ON U.USER_ID = H.DELEGATED_USER_ID
WHERE H.DELEGATION_ID = {0} ORDER BY H.DELEGATED_ON
--#20151 GetDelegationItemList: the items a user may delegate ({1} the description column of the language), {0} AND-filter
SELECT DELEGATION_ITEM_ID, {1} AS DELEGATION_ITEM_DESC FROM DELEGATION_ITEMS WHERE 1 = 1 {0} ORDER BY DELEGATION_ITEM_ID
--#20152 GetDelegationList: the delegations ({1} the item description column of the language), {0} AND-filter on DR
SELECT * FROM (SELECT R.DELEGATION_ID, R.DELEGATION_ITEM_ID, I.{1} AS DELEGATION_ITEM_DESC, R.FROM_USER, FU.LOGIN_NAME AS FROM_LOGIN_NAME,
        FU.USER_NAME AS FROM_USER_NAME, R.FROM_DATE, R.TO_DATE, R.STATUS, R.COMMENTS, R.IS_ACTION, R.IS_INFORMATION, R.IS_FORWARD,
        (SELECT string_agg(U.LOGIN_NAME, ',' ORDER BY U.LOGIN_NAME) FROM DELEGATION_RESOURCE_DTL D JOIN USER_MSTR U ON U.USER_ID = D.USER_ID
            WHERE D.DELEGATION_ID = R.DELEGATION_ID) AS DELEGATED_TO,
        R.CREATED_BY, R.CREATED_ON, R.LAST_EDITED_BY, R.LAST_EDITED_ON, R.CANCELLED_BY, R.CANCELLED_ON
    FROM DELEGATION_REQUEST R LEFT JOIN DELEGATION_ITEMS I ON I.DELEGATION_ITEM_ID = R.DELEGATION_ITEM_ID
        LEFT JOIN USER_MSTR FU ON FU.USER_ID = R.FROM_USER) DR
WHERE 1 = 1 {0}
--#20153 GetDelegationDetails: delegation {0} ({1} the item description column of the language), {2} AND-filter
SELECT * FROM (SELECT R.DELEGATION_ID, R.DELEGATION_ITEM_ID, I.{1} AS DELEGATION_ITEM_DESC, R.FROM_USER, FU.LOGIN_NAME AS FROM_LOGIN_NAME,
        R.FROM_DATE, R.TO_DATE, R.STATUS, R.COMMENTS, R.IS_ACTION, R.IS_INFORMATION, R.IS_FORWARD, R.CREATED_BY, R.CREATED_ON
    FROM DELEGATION_REQUEST R LEFT JOIN DELEGATION_ITEMS I ON I.DELEGATION_ITEM_ID = R.DELEGATION_ITEM_ID
        LEFT JOIN USER_MSTR FU ON FU.USER_ID = R.FROM_USER) DR
WHERE DELEGATION_ID = {0} {2}
--#20154 CompleteDelegation: the delegations in status {0} that ended before {1}, one row a delegate (USER_ID) with the user who delegated (FROM_USER)
SELECT R.DELEGATION_ID, R.FROM_USER, D.USER_ID
FROM DELEGATION_REQUEST R JOIN DELEGATION_RESOURCE_DTL D ON D.DELEGATION_ID = R.DELEGATION_ID
WHERE R.STATUS = {0} AND CAST(R.TO_DATE AS date) < CAST('{1}' AS date)
--#20155 CompleteDelegation: the delegations in status {1} that ended before {2} are set {0}
UPDATE DELEGATION_REQUEST SET {0} WHERE STATUS = {1} AND CAST(TO_DATE AS date) < CAST('{2}' AS date)
--#243 CMail.NotifyDelegateRequest (read as LOGIN_NAME): the recipients {0} (a comma list of USER_ID) of a delegation mail with their login names
SELECT USER_ID, LOGIN_NAME FROM USER_MSTR WHERE USER_ID IN ({0})
