--#1 the project (order) row ({0} ORDER_ID); ReopenProject keeps ORDER_ID, ORDER_NO, INT_REV_NO, REV_SERIES_ID
SELECT * FROM ORDER_MASTER WHERE ORDER_ID = {0}
--#1001 changes a project (order) row ({0} the SET list, {1} ORDER_ID)
UPDATE ORDER_MASTER SET {0} WHERE ORDER_ID = {1}
--#2029 drops a discipline a user holds on a project ({0} ORDER_ID, {1} login name, {2} discipline code)
DELETE FROM ORDER_RES_DISCIPLINE WHERE ORDER_ID = {0} AND LOGIN_NAME = '{1}' AND DISCIPLINE_CODE = '{2}'
--#2035@CProjects.ManageMeetingBoard ManageMeetingBoard REMOVE_MOM_BOARD: removes the meeting board {1} (code) of project {0}
DELETE FROM ORDER_MOM_BOARD WHERE ORDER_ID = {0} AND BOARD_CODE = '{1}'
--#1006@CProjects.ManageMeetingBoard ManageMeetingBoard UPDATE_MOM_BOARD: the meeting board {1} (code) of project {2} takes the SET list {0} (NEXT_SERIAL_NO, IS_DEFAULT)
UPDATE ORDER_MOM_BOARD SET {0} WHERE BOARD_CODE = '{1}' AND ORDER_ID = {2}
--#1021@CProjects.ManageMeetingBoard ManageMeetingBoard UPDATE_MOM_BOARD, a board {0} (code) made the default (IS_DEFAULT 1): the other boards of project {1} are no longer the default
UPDATE ORDER_MOM_BOARD SET IS_DEFAULT = 0 WHERE ORDER_ID = {1} AND BOARD_CODE <> '{0}'
