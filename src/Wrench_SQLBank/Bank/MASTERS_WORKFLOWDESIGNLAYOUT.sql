--#31 MSG_GET_BY_ID: workflow design {0} with its status (0 draft, 1 released, 2 obsolete)
SELECT WF_ID, WF_NAME, STATUS, ZOOM_PIXEL, LOCKED_BY, LOCKED_ON FROM WF_MST WHERE WF_ID = {0}
--#38 MSG_UPDATE: sets {0} (a SET list) on workflow design {1}
UPDATE WF_MST SET {0} WHERE WF_ID = {1}
