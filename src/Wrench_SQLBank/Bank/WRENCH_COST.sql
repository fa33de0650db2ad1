--#2011 RemoveChangeRequestItem of CCost: removes item {1} of change request {0}
DELETE FROM COST_CHANGE_REQUEST_DTL WHERE CHANGE_REQUEST_ID = {0} AND CHANGE_REQUEST_DTL_ID = {1}
