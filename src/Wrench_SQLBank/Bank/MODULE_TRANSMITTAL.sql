--#4 TRANSMITTAL_CREATEDBY_ID: whether user {1} created transmittal {0} (IS_VALID 1 or 0)
SELECT CASE WHEN EXISTS (SELECT 1 FROM TRANSMITTAL_MST T JOIN USER_MSTR U ON U.LOGIN_NAME = T.CREATED_BY WHERE T.TRANS_ID = {0} AND U.USER_ID = {1}) THEN 1 ELSE 0 END AS IS_VALID
--#5 TRANSMITTAL_DISTRIBUTION_USER_ID: whether user {1} receives transmittal {0}, as one of its recipients (TRANS_TO_CC_DL_DET keeps their login names) (IS_VALID 1 or 0)
SELECT CASE WHEN EXISTS (SELECT 1 FROM TRANS_TO_CC_DL_DET R JOIN USER_MSTR U ON U.LOGIN_NAME = R.USER_ID WHERE R.TRANS_ID = {0} AND U.USER_ID = {1}) THEN 1 ELSE 0 END AS IS_VALID
--#6 TRANSMITTAL_PROJECT_ID: transmittal {1} when login {0}, under project security, may see its project (its resource, a named viewer, or a project all may see, as BizLogic #88 reads it); with {2} 1 a transmittal of no project counts too
SELECT T.TRANS_ID FROM TRANSMITTAL_MST T WHERE T.TRANS_ID = {1} AND (({2} = 1 AND coalesce(T.PROJECT_ID, 0) <= 0) OR EXISTS (SELECT 1 FROM ORDER_MASTER O WHERE O.ORDER_ID = T.PROJECT_ID AND (coalesce(O.ORDER_VIEW_ALL_RESOURCES, 0) = 1
    OR EXISTS (SELECT 1 FROM ORDER_RESOURCES R WHERE R.ORDER_ID = O.ORDER_ID AND upper(R.LOGIN_NAME) = upper('{0}'))
    OR EXISTS (SELECT 1 FROM ORDER_VIEW_RESOURCES V WHERE V.ORDER_ID = O.ORDER_ID AND upper(V.LOGIN_NAME) = upper('{0}')))))
