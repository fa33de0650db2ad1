--#1 GetLOVValuesfromIds (ManageLog of a personal folder's custom characteristic values): the values of the custom characteristic value list entries {0} (a comma list of LOV_ID) as one list (CUSTOM_VALUES)
SELECT string_agg(LOV_VALUE, ',' ORDER BY LOV_ID) AS CUSTOM_VALUES FROM CUSTOM_LOV_MSTR WHERE LOV_ID IN ({0}) HAVING COUNT(*) > 0
