--#1031 ManageCustomCharLOVMaster: {0} the SET list of value {1} of a characteristic's list
UPDATE CUSTOM_LOV_MSTR SET {0} WHERE LOV_ID = {1}
--#2050 ManageCustomCharLOVMaster DeleteCustomLOVRelation: the projects value {0} is kept for
DELETE FROM CUSTOM_PROJECT_LOV WHERE LOV_ID = {0}
--#2051 ManageCustomCharLOVMaster DeleteCustomLOV: value {0} of a characteristic's list
DELETE FROM CUSTOM_LOV_MSTR WHERE LOV_ID = {0}
