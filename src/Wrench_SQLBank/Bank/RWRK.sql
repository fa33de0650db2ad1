--#1 GetProjectReWork (RemoveProject): drops the lifecycle (status codes) of the project ({0} ORDER_ID)
DELETE FROM ORDER_LCS WHERE ORDER_ID = {0}
