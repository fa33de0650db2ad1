--#101 Risk actions by id ({0}: one id or a list of ids)
SELECT * FROM RISK_ACTION WHERE RISK_ACTION_ID IN ({0})
--#102 Actionees of risk actions ({0}: one id or a list of ids)
SELECT * FROM RISK_ACTIONEE_DTL WHERE RISK_ACTION_ID IN ({0})
--#103 Users notified of risk actions ({0}: one id or a list of ids)
SELECT * FROM RISK_NOTIFY_DTL WHERE RISK_ACTION_ID IN ({0})
--#901 Removes the actionees of the actions of a risk ({0}: risk id)
DELETE FROM RISK_ACTIONEE_DTL WHERE RISK_ACTION_ID IN (SELECT RISK_ACTION_ID FROM RISK_ACTION WHERE RISK_ID = {0})
--#902 Removes the users notified of the actions of a risk ({0}: risk id)
DELETE FROM RISK_NOTIFY_DTL WHERE RISK_ACTION_ID IN (SELECT RISK_ACTION_ID FROM RISK_ACTION WHERE RISK_ID = {0})
--#903 Removes the actions of a risk ({0}: risk id)
DELETE FROM RISK_ACTION WHERE RISK_ID = {0}
--#904 Removes a risk ({0}: risk id)
DELETE FROM RISK WHERE RISK_ID = {0}
--#5 Risk registers, each with its order ({0}: further conditions, " AND (...)" or empty)
SELECT R.*, O.ORDER_NO FROM RISK_REGISTER R LEFT JOIN ORDER_MASTER O ON O.ORDER_ID = R.ORDER_ID WHERE 1 = 1 {0} ORDER BY R.RISK_REGISTER_ID
