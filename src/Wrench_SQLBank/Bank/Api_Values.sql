--#258 ValidateManageCustomCharLOVProjectLink: the value-list entries among the ids {0} (a comma list) linked to project {1} already
SELECT LOV_ID FROM CUSTOM_PROJECT_LOV WHERE LOV_ID IN ({0}) AND ORDER_ID = {1}
