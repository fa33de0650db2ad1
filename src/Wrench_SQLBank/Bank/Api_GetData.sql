--#273 ValidateManageCustomCharLOVProjectLink: the value-list entries among the ids {0} (a comma list)
SELECT LOV_ID FROM CUSTOM_LOV_MSTR WHERE LOV_ID IN ({0})
