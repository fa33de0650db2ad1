--#1 GetNextId (SubRoutines_BizLogic): advances counter {1} of table {0} by {2} and returns its new value
UPDATE {0} SET {1} = {1} + {2} RETURNING {1}
--#2 GetParentUIInformation (SQLQueries_BizLogic): the screen {0} a customised screen is copied from
SELECT UI_ID, UI_TYPE, OBJECT_TYPE, OBJECT_SUB_TYPE, SYSTEM_UI_ID, UI_CATEGORY, STATUS FROM UI_MASTER WHERE UI_ID = {0}
