--#1 GET_NEXT_BOQ_IDS_SEQUENCE (CBillOfQuantity.GetNextId): advances counter {1} of table {0} by {2} and returns its new value
UPDATE {0} SET {1} = {1} + {2} RETURNING {1}
--#10 GetBoqDetails (CBillOfQuantity.ValidateManageBOQ): the BOQ header {0} with its project, specialisation and revision
SELECT H.BOQ_ID, H.ORDER_ID, H.ORDER_SPECIALISATION_ID, S.SPECIALISATION_ID, H.INT_REV_NO FROM BOQ_HDR H LEFT JOIN ORDER_SPECIALISATION S ON S.ORDER_SPECIALISATION_ID = H.ORDER_SPECIALISATION_ID WHERE H.BOQ_ID = {0}
--#30 GetBOQItemHierarchy of CBillOfQuantity: the BOQ items {0} (ids "a,b,...") and the items below them, level by level
WITH RECURSIVE BOQ_TREE AS (SELECT I.* FROM BOQ_ITEM_DTL I WHERE I.BOQ_ITEM_ID IN ({0}) UNION ALL SELECT C.* FROM BOQ_ITEM_DTL C JOIN BOQ_TREE P ON C.BOQ_PARENT_ITEM_ID = P.BOQ_ITEM_ID)
SELECT DISTINCT T.* FROM BOQ_TREE T ORDER BY T.LEVEL, T.BOQ_ITEM_ID
--#1@CBillOfQuantity.GetOrderBOQItemList GetOrderBOQItemList (GetBOQIdFromOrder): the BOQ ids of the BOQ headers BH matching the conditions {0} (" AND BH.ORDER_ID = 5 AND BH.ORDER_SPECIALISATION_ID IN(7,8)")
SELECT BH.BOQ_ID FROM BOQ_HDR BH WHERE 1 = 1 {0} ORDER BY BH.BOQ_ID
--#12@CBillOfQuantity.ManageBOQ Update_BOQ_HDR (ManageBOQ): the BOQ header {1} takes the SET list {0} (who last edited its items, and when)
UPDATE BOQ_HDR SET {0} WHERE BOQ_ID = {1}
--#13@CBillOfQuantity.ValidateManageBOQ GetBoqItemLinkedAreaWiseQty (ValidateManageBOQ): the area quantities (area, quantity) stored for the BOQ items BID matching the conditions {0} (" AND BID.BOQ_ITEM_ID IN( 5 )")
SELECT BID.BOQ_ITEM_ID, BID.ORD_AREA_ID, BID.QTY FROM BOQ_ITEM_AREA_QTY BID WHERE 1 = 1 {0} ORDER BY BID.ORD_AREA_ID
--#14@CBillOfQuantity.ValidateManageBOQ GetBoqItemRateSplitup (ValidateManageBOQ): the rate split-up rows of the BOQ items BID matching the conditions {0}, each with its rate plus tax amount (RATE_WITH_TAX)
SELECT BID.BOQ_ITEM_ID, BID.RATE_TYPE_ID, BID.BOQ_ITEM_RATE, BID.BOQ_ITEM_TAX_PERCENTAGE, BID.BOQ_ITEM_TAX_AMOUNT, BID.RATE_WITH_TAX
FROM (SELECT S.*, S.BOQ_ITEM_RATE + coalesce(S.BOQ_ITEM_TAX_AMOUNT, 0) AS RATE_WITH_TAX FROM BOQ_ITEM_RATE_SPLITUP S) BID WHERE 1 = 1 {0} ORDER BY BID.RATE_TYPE_ID
--#12@CBillOfQuantity.ValidateManageBOQ GetBoqItemDetails (ValidateManageBOQ, edit and delete): the BOQ item {0} with its BOQ's project, specialisation and revision, its type, parent, quantity, rate and tax
SELECT I.BOQ_ITEM_ID, I.BOQ_ID, H.ORDER_ID, H.ORDER_SPECIALISATION_ID, S.SPECIALISATION_ID, I.BOQ_ITEM_TYPE, I.BOQ_PARENT_ITEM_ID, H.INT_REV_NO, I.QTY, I.RATE, I.TAX_PERCENTAGE, I.TAX_AMOUNT
FROM BOQ_ITEM_DTL I JOIN BOQ_HDR H ON H.BOQ_ID = I.BOQ_ID LEFT JOIN ORDER_SPECIALISATION S ON S.ORDER_SPECIALISATION_ID = H.ORDER_SPECIALISATION_ID WHERE I.BOQ_ITEM_ID = {0}
--#15@CBillOfQuantity.ValidateManageBOQ GetChildBoqDetails (ValidateManageBOQ, delete of a grouping): the items whose parent is the BOQ item {0}; any row blocks the delete
SELECT C.BOQ_ITEM_ID FROM BOQ_ITEM_DTL C WHERE C.BOQ_PARENT_ITEM_ID = {0}
--#11@CBillOfQuantity.ManageBOQ GET_BOQ_ITEM_DETAILS (ManageBOQ, edit and delete): the stored BOQ item {0} with its BOQ header's internal revision
SELECT I.*, H.INT_REV_NO FROM BOQ_ITEM_DTL I JOIN BOQ_HDR H ON H.BOQ_ID = I.BOQ_ID WHERE I.BOQ_ITEM_ID = {0}
--#15@CBillOfQuantity.ManageBOQ UPDATE_BOQ_ITEM_DTL (ManageBOQ, edit): the BOQ item {1} takes the SET list {0}
UPDATE BOQ_ITEM_DTL SET {0} WHERE BOQ_ITEM_ID = {1}
--#1@CBillOfQuantity.LogOperation RemovedBOQItems (ReOrderBOQItems): the items of BOQ {1} matching the conditions {0} (" AND BID.BOQ_ITEM_ID IN(12,40)", the items to delete) with their LEVEL; {2}, the description field of the user's language, is not read
SELECT BID.BOQ_ITEM_ID, BID.BOQ_PARENT_ITEM_ID, BID.LEVEL FROM BOQ_ITEM_DTL BID WHERE BID.BOQ_ID = {1} {0}
--#3@CBillOfQuantity.ValidateManageBOQ BOQQuantity (ValidateManageBOQ, a quantity item): the quantity of the BOQ items BID matching the conditions {0} (" AND BID.BOQ_ITEM_ID IN( 5 )") already allocated to tasks, the tasks naming the item (WBS_DETAILS.BOQ_ITEM_ID) with the quantity the task takes from it (its forecast quantity when it has one, else its budgeted quantity, as ManageTask stores a task's BOQ_QUANTITY)
SELECT COALESCE(SUM(CASE WHEN W.FORECAST_QUANTITY > 0 THEN W.FORECAST_QUANTITY ELSE W.BUDGETED_QUANTITY END), 0) AS TOTAL_ALLOCATED_QTY FROM BOQ_ITEM_DTL BID JOIN WBS_DETAILS W ON W.BOQ_ITEM_ID = BID.BOQ_ITEM_ID WHERE 1 = 1 {0}
--#4@CBillOfQuantity.ValidateManageBOQ CheckForGroupingDependency (ValidateManageBOQ, an edit that moves BOQ item {0} under grouping {1}): the new parent when it is the item itself or lies below it (any row blocks the move)
WITH RECURSIVE BELOW (BOQ_ITEM_ID) AS (SELECT {0}::int UNION SELECT BID.BOQ_ITEM_ID FROM BOQ_ITEM_DTL BID JOIN BELOW B ON BID.BOQ_PARENT_ITEM_ID = B.BOQ_ITEM_ID)
SELECT B.BOQ_ITEM_ID FROM BELOW B WHERE B.BOQ_ITEM_ID = {1}
--#11@CBillOfQuantity.ValidateManageBOQ GetBoqItemDependencies (ValidateManageBOQ, delete of a component): the commitment and tender lines built on the BOQ item {0} (any row blocks the delete)
SELECT C.COMMITMENT_ID AS OBJECT_ID, 'COMMITMENT' AS OBJECT_KIND FROM COST_COMMITMENT_BOQ C WHERE C.BOQ_ITEM_ID = {0}
UNION ALL SELECT T.TENDER_ID, 'TENDER' FROM TENDER_BOQ T WHERE T.BOQ_ITEM_ID = {0}
--#5@CBillOfQuantity.ManageBOQ DELETE_BOQ_ITEM_HDR (ManageBOQ, delete): the BOQ item {0}
DELETE FROM BOQ_ITEM_DTL WHERE BOQ_ITEM_ID = {0}
--#7@CBillOfQuantity.ManageBOQ DELETE_BOQ_ITEM_RATE_SPLITUP_DTL (ManageBOQ, delete): the rate split-ups of the BOQ item {0}
DELETE FROM BOQ_ITEM_RATE_SPLITUP WHERE BOQ_ITEM_ID = {0}
--#3@CBillOfQuantity.ManageBOQ DELETE_BOQ_ITEM_AREAWISE_QUANTITY_DTL (ManageBOQ, delete): the area quantities of the BOQ item {0}
DELETE FROM BOQ_ITEM_AREA_QTY WHERE BOQ_ITEM_ID = {0}
--#9@CBillOfQuantity.ManageBOQ delete_mapped_budgets_to_boq_item (ManageBOQ, delete): the tasks whose budgeted quantity is mapped to the BOQ item {0} lose that mapping
UPDATE WBS_DETAILS SET BOQ_ITEM_ID = NULL WHERE BOQ_ITEM_ID = {0}
--#8@CBillOfQuantity.ManageBOQ delete_item_related_objects (ManageBOQ, delete): the images and attachments linked to the BOQ item {0}
DELETE FROM BOQ_ITEM_RELATED_OBJECTS WHERE BOQ_ITEM_ID = {0}
