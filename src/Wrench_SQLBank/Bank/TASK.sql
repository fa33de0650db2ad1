--#185 the custom-property details of rules of rule sets ({0} RULE_ID list)
SELECT CUSTOM_RULE_ID, RULE_ID, OBJECT_TYPE, CLASS_ID, CHAR_ID, CONSIDER_ALL_LOV, VALUE FROM ORDER_RULE_CUSTOM_DTLS WHERE RULE_ID IN ({0})
--#186 the list values of the custom-property details of rules of rule sets ({0} RULE_ID list)
SELECT C.RULE_ID, L.CUSTOM_RULE_ID, L.LOV_ID FROM ORDER_RULE_CUSTOM_LOV_DTLS L JOIN ORDER_RULE_CUSTOM_DTLS C ON C.CUSTOM_RULE_ID = L.CUSTOM_RULE_ID WHERE C.RULE_ID IN ({0})
--#1@CSecurity.5 GetTaskWBSOrderInfo: the WBS and project of a task ({0} TASK_ID; ORDER_ID and WBS_ID are kept)
SELECT * FROM (SELECT D.TASK_ID, D.WBS_ID, H.ORDER_ID FROM WBS_DETAILS D JOIN WBS_HEADER H ON H.WBS_ID = D.WBS_ID) T WHERE T.TASK_ID = {0}
--#1@CCustomProperties the genealogy node of task {0} (GENO_KEY, kept as MODULE_ID)
SELECT GENO_KEY FROM WBS_DETAILS WHERE TASK_ID = {0}
