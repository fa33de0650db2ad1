--#2 ManageCustomCharLOVProjectLink DELETE_CUSTOM_CHR_PROJECT_LOV: value-list entry {0} taken off project {1}
DELETE FROM CUSTOM_PROJECT_LOV WHERE LOV_ID = {0} AND ORDER_ID = {1}
