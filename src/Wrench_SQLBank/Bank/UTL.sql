--#1 WrenchDriveCreateFolder (System_Option_Code): the drive folder options of order {1} (operator {0}; -1 for lots) for display style {2} (1 lot, 2 work order)
SELECT ORDER_ID, CONFIG_TYPE, ROOT_PATH, PATH_CREATION_TYPE, GEN_DISP_STYLE FROM SYSTEM_OPTION WHERE ORDER_ID {0} {1} AND CONFIG_TYPE = {2}
