--#8 ORDER_ID (CBillOfQuantity.ValidateReviseBOQ): the project and project specialisation of BOQ {0}
SELECT BOQ_ID, ORDER_ID, ORDER_SPECIALISATION_ID FROM BOQ_HDR WHERE BOQ_ID = {0}
--#2 BOQ_REVISION_DATA (CBillOfQuantity.ValidateRemoveBOQRevision, RemoveBOQRevision): revision {0} of a BOQ with its BOQ, project, specialisation and internal revision number
SELECT R.BOQ_REV_ID, R.BOQ_ID, R.ORDER_ID, R.ORDER_SPECIALISATION_ID, S.SPECIALISATION_ID, R.INT_REV_NO FROM BOQ_HDR_REV R LEFT JOIN ORDER_SPECIALISATION S ON S.ORDER_SPECIALISATION_ID = R.ORDER_SPECIALISATION_ID WHERE R.BOQ_REV_ID = {0}
--#2017 RemoveBOQ of CBillOfQuantity: deletes the BOQ header {0}
DELETE FROM BOQ_HDR WHERE BOQ_ID = {0}
--#6@CBillOfQuantity_Read GetBOQItemList (GetBOQList): the items BID of BOQ {0} matching the conditions {1} (" AND ( BID.BOQ_PARENT_ITEM_ID IS NULL)"), their ids first (the caller pages them by BOQ_ITEM_ID, BOQ_PARENT_ITEM_ID)
SELECT BID.BOQ_ITEM_ID, BID.BOQ_PARENT_ITEM_ID, BID.LEVEL FROM BOQ_ITEM_DTL BID WHERE BID.BOQ_ID = {0} {1} ORDER BY BID.LEVEL, BID.BOQ_ITEM_ID
--#7@CBillOfQuantity_Read GetBOQItemList_Recursive (GetBOQList, fetch mode 3): the items {0} (ids "a,b,...") and the items below them, ids first
WITH RECURSIVE BOQ_TREE AS (SELECT I.BOQ_ITEM_ID FROM BOQ_ITEM_DTL I WHERE I.BOQ_ITEM_ID IN ({0}) UNION SELECT C.BOQ_ITEM_ID FROM BOQ_ITEM_DTL C JOIN BOQ_TREE P ON C.BOQ_PARENT_ITEM_ID = P.BOQ_ITEM_ID)
SELECT T.BOQ_ITEM_ID FROM BOQ_TREE T ORDER BY T.BOQ_ITEM_ID
--#8@CBillOfQuantity_Read GetBOQItemList_TotalCount (GetBOQList with IS_TOTAL_COUNT_REQUIRED): how many items the list query {0} (#6@CBillOfQuantity_Read with its conditions, its quotes masked) gives before paging
SELECT count(*) AS TOTAL_COUNT FROM ({0}) BOQ_ITEMS
--#1@CBillOfQuantity.RemoveBOQRevision BOQ_ITEM (RemoveBOQRevision): the items of BOQ {0} kept at internal revision {1}, matching the conditions {2}, whose custom properties go with the revision
SELECT BIDR.BOQ_ITEM_ID FROM BOQ_ITEM_DTL_HIST BIDR WHERE BIDR.BOQ_ID = {0} AND BIDR.INT_REV_NO = {1} {2}
--#3@CBillOfQuantity.RemoveBOQRevision DELETE_BOQ_HDR (RemoveBOQRevision, last): the header of BOQ {0} kept at internal revision {1} (ReviseBOQ's #3001)
DELETE FROM BOQ_HDR_HIST WHERE BOQ_ID = {0} AND INT_REV_NO = {1}
--#4@CBillOfQuantity.RemoveBOQRevision DELETE_BOQ_HDR_REV (RemoveBOQRevision): the revision of BOQ {0} at internal revision {1}
DELETE FROM BOQ_HDR_REV WHERE BOQ_ID = {0} AND INT_REV_NO = {1}
--#5@CBillOfQuantity.RemoveBOQRevision DELETE_BOQ_ITEM_HDR (RemoveBOQRevision): the items of BOQ {0} kept at internal revision {1} (ReviseBOQ's #3002)
DELETE FROM BOQ_ITEM_DTL_HIST WHERE BOQ_ID = {0} AND INT_REV_NO = {1}
--#6@CBillOfQuantity.RemoveBOQRevision DELETE_BOQ_ITEM_REV (RemoveBOQRevision): the rate split-ups of BOQ {0}'s items kept at internal revision {1} (ReviseBOQ's #3003)
DELETE FROM BOQ_ITEM_RATE_SPLITUP_HIST WHERE BOQ_ID = {0} AND INT_REV_NO = {1}
--#7@CBillOfQuantity.RemoveBOQRevision DELETE_BOQ_ITEM_VERSION (RemoveBOQRevision, first): the area quantities of BOQ {0}'s items kept at internal revision {1} (ReviseBOQ's #3004)
DELETE FROM BOQ_ITEM_AREA_QTY_HIST WHERE BOQ_ID = {0} AND INT_REV_NO = {1}
