--#1 GetAreaDetailsByOrdAreaId: an area of a project ({0} ORD_AREA_ID)
SELECT * FROM ORDER_AREA WHERE ORD_AREA_ID = {0}
--#2 GetMaxSlNoByParentOrdAreaId: the highest serial number of an area and the areas right below it; a new sub area follows it ({0} PARENT_ORD_AREA_ID)
SELECT MAX(SL_NO) AS "MAX_SLNO" FROM ORDER_AREA WHERE ORD_AREA_ID = {0} OR PARENT_ORD_AREA_ID = {0}
--#3 GetOrderAreaDetails: the areas of a project, the highest serial number first; a new top area follows it ({0} ORDER_ID)
SELECT * FROM ORDER_AREA WHERE ORDER_ID = {0} ORDER BY SL_NO DESC
--#11 UpdateOrderAreaSlNo: makes room for an area added at a serial number ({0} ORDER_ID, {1} SL_NO)
UPDATE ORDER_AREA SET SL_NO = SL_NO + 1 WHERE ORDER_ID = {0} AND SL_NO >= {1}
--#10 UpdateOrderArea: changes an area ({0} the SET list, {1} ORD_AREA_ID)
UPDATE ORDER_AREA SET {0} WHERE ORD_AREA_ID = {1}
--#5 RemoveOrderAreaResources1: drops a resource of an area ({0} ORD_AREA_ID, {1} USER_GROUP_ID, {2} LOGIN_NAME, {3} RESOURCE_TYPE)
DELETE FROM ORDER_AREA_RESOURCES WHERE ORD_AREA_ID = {0} AND USER_GROUP_ID = {1} AND LOGIN_NAME = '{2}' AND RESOURCE_TYPE = {3}
--#7 RemoveOrderAreaSUb: removes an area that has no areas below it ({0} ORD_AREA_ID)
DELETE FROM ORDER_AREA WHERE ORD_AREA_ID = {0}
--#6 RemoveOrderAreaResourcesSub: drops the resources of an area ({0} ORD_AREA_ID)
DELETE FROM ORDER_AREA_RESOURCES WHERE ORD_AREA_ID = {0}
--#9 UpdateInstanceOrderAreaMap: closes the gap a removed area leaves in the serial numbers ({0} ORDER_ID, {1} the removed area's SL_NO)
UPDATE ORDER_AREA SET SL_NO = SL_NO - 1 WHERE ORDER_ID = {0} AND SL_NO > {1}
--#8 RemoveOrderAreaSUbByORDAREAID: removes an area with the areas below it ({0} ORD_AREA_ID)
WITH RECURSIVE T AS (SELECT ORD_AREA_ID FROM ORDER_AREA WHERE ORD_AREA_ID = {0} UNION SELECT A.ORD_AREA_ID FROM ORDER_AREA A JOIN T ON A.PARENT_ORD_AREA_ID = T.ORD_AREA_ID)
DELETE FROM ORDER_AREA WHERE ORD_AREA_ID IN (SELECT ORD_AREA_ID FROM T)
--#4 RemoveOrderAreaResources: drops the resources of an area and of the areas below it, which #8 has just removed ({0} ORD_AREA_ID)
DELETE FROM ORDER_AREA_RESOURCES WHERE ORD_AREA_ID = {0} OR NOT EXISTS (SELECT 1 FROM ORDER_AREA A WHERE A.ORD_AREA_ID = ORDER_AREA_RESOURCES.ORD_AREA_ID)
--#41 PM_GET_ORDER (CUtility.GetCalendarDetailsOfTheDay): project {0} (START_DATE and END_DATE are kept)
SELECT * FROM ORDER_MASTER WHERE ORDER_ID = {0}
