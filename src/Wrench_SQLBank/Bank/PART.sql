--#3 the master row of part {0} (ValidateManagePartPlant keeps PART_ID, PART_NO, PLANT_ID, GENO_KEY, INT_REV_NO)
SELECT * FROM PART_MASTER WHERE PART_ID = {0}
--#103 PART_GET_DATA_LEN: the part number rules of genealogy level {0}
SELECT RESTRICT_SPACE_IN_PART_NO, PART_NO_LEN, PART_DESC_LEN, PART_LONG_DESC_LEN FROM DP_LEVEL_PART WHERE GENO_KEY = {0}
--#1035 GetNextId of CPart: advances counter {1} of table {0} by {2} and returns its new value
UPDATE {0} SET {1} = {1} + {2} RETURNING {1}
--#28 GetPartDetails PART_DETAILS: part {0} at internal revision {1}
SELECT * FROM PART_MASTER WHERE PART_ID = {0} AND INT_REV_NO = {1}
--#29 GetPartDetails PART_DOCUMENTS: the documents attached to part {0} (revision {1})
SELECT PART_ID, IDOC_ID, INT_REV_NO_DOC, LINK_TYPE, LAST_EDITED_BY, LAST_EDITED_ON FROM PART_DOCUMENTS WHERE PART_ID = {0}
--#30 GetPartDetails RelatedItems: the items related to part {0}
SELECT PART_ID, RELATED_PART_ID, RELATION_TYPE, LAST_EDITED_BY, LAST_EDITED_ON FROM PART_RELATED_ITEMS WHERE PART_ID = {0}
--#31 GetPartDetails PartVendors: the source vendors of part {0}
SELECT PART_ID, VENDOR_ID, PRIORITY, VENDOR_REMARKS FROM PART_SOURCE_VENDOR_DETAILS WHERE PART_ID = {0} ORDER BY PRIORITY
--#32 GetPartDetails Part_Conv_type_details: the unit conversions of part {0}
SELECT PART_ID, CON_ID, CON_TYPE, CON_UOM_ID, CON_FACT FROM PART_UOM_CONV_FACTOR WHERE PART_ID = {0}
--#33 GetPartDetails Part_Plant_details: the plants of part {0}
SELECT PP.PART_PLANT_ID, PP.PART_ID, PP.PLANT_ID, P.PLANT_CODE, P.PLANT_NAME, PP.ERP_STATUS FROM PART_PLANTS PP LEFT JOIN PLANT_MSTR P ON P.PLANT_ID = PP.PLANT_ID WHERE PP.PART_ID = {0}
--#34 GetPartDetails UsageInformation: the orders that use part {0} at revision {1}
SELECT PO.ORDER_ID, OM.ORDER_NO, OM.ORDER_DESCRIPTION FROM PART_ORDER PO LEFT JOIN ORDER_MASTER OM ON OM.ORDER_ID = PO.ORDER_ID WHERE PO.PART_ID = {0} AND PO.INT_REV_NO = {1}
--#1@CPart.UpdatePart UpdatePart: sets the columns given ({0}: COL = value, ...) of a part ({1}) at its latest internal revision
UPDATE PART_MASTER SET {0} WHERE PART_ID = {1} AND INT_REV_NO = (SELECT max(INT_REV_NO) FROM PART_MASTER WHERE PART_ID = {1})
--#1002 ApprovePart/ObsoletePart: sets the status columns given ({0}: COL = value, ...) of a part ({1})
UPDATE PART_MASTER SET {0} WHERE PART_ID = {1}
--#1@CPart.ReleasePart ePART_STATUS_SEL_BY_PART_ID: the part ({0}) whose status is released or revoked
SELECT * FROM PART_MASTER WHERE PART_ID = {0}
--#2@CPart.ReleasePart ePART_STATUS_UPD_BY_PART_ID: sets the status columns given ({0}: COL = value, ...) of a part ({1})
UPDATE PART_MASTER SET {0} WHERE PART_ID = {1}
--#1@Part.RevisePart CHECK_COMPONENT_PART: the parts installed in a part ({0}), which make it a parent part
SELECT PART_ID, RELATED_PART_ID FROM PART_RELATED_ITEMS WHERE RELATED_PART_ID = {0} AND RELATION_TYPE = 1
--#2@Part.RevisePart GET_PART: the part ({0}) that is replaced
SELECT * FROM PART_MASTER WHERE PART_ID = {0}
--#30028 GET_PART_PART_PLANT_IDs: the plant rows of a part ({0}) whose attributes are revised with it ({1}: their object type)
SELECT PART_PLANT_ID, PART_ID, PLANT_ID FROM PART_PLANTS WHERE PART_ID = {0}
--#4@Part.RevisePart REVISE_PART_COMMENTS: keeps the current revision of a part ({0}) in its history with the comment ({1}) of the user ({2}) who revises it at {3}
INSERT INTO PART_MASTER_REV (PART_ID, INT_REV_NO, REV_NO_INDEX, PART_NO, PART_DESC, PART_STATUS, GENO_KEY, PLANT_ID, REV_SERIES_ID,
    APPROVED_BY, APPROVED_ON, RELEASED_BY, RELEASED_ON, REV_COMMENTS, REVISED_BY, REVISED_ON)
SELECT PART_ID, INT_REV_NO, REV_NO_INDEX, PART_NO, PART_DESC, PART_STATUS, GENO_KEY, PLANT_ID, REV_SERIES_ID,
    APPROVED_BY, APPROVED_ON, RELEASED_BY, RELEASED_ON, '{1}', '{2}', '{3}' FROM PART_MASTER WHERE PART_ID = {0}
--#6@Part.RevisePart UPDATE_PART_LATEST_REV_NO: records on the history of a part ({0}) the internal revision that becomes its latest
UPDATE PART_MASTER_REV SET LATEST_INT_REV_NO = (SELECT INT_REV_NO + 1 FROM PART_MASTER WHERE PART_ID = {0}) WHERE PART_ID = {0}
--#5@Part.RevisePart UPDATE_PART: sets the columns given ({0}: COL = value, ...) of a part ({1})
UPDATE PART_MASTER SET {0} WHERE PART_ID = {1}
--#1@CPart.DeletePart DeletePart: a part ({0}) not released
DELETE FROM PART_MASTER WHERE PART_ID = {0}
--#2@CPart.DeletePart DeletePartFromBOM: the bills of material headed by a part ({0})
DELETE FROM BOM_HDR WHERE PARENT_PART_ID = {0}
--#30099@CPart.DeletePart DeletePartFromGroup: the plants a part ({0}) belongs to
DELETE FROM PART_PLANTS WHERE PART_ID = {0}
--#4@CPart.DeletePart DeletePartSecuritySettings: the documents, vendors and unit conversions of a part ({0})
WITH D AS (DELETE FROM PART_DOCUMENTS WHERE PART_ID = {0}), V AS (DELETE FROM PART_SOURCE_VENDOR_DETAILS WHERE PART_ID = {0})
DELETE FROM PART_UOM_CONV_FACTOR WHERE PART_ID = {0}
--#5@CPart.DeletePart DeletePartUserPrefs: the revision history of a part ({0})
DELETE FROM PART_MASTER_REV WHERE PART_ID = {0}
--#6@CPart.DeletePart DeletePartWhereUsed: the projects that use a part ({0})
DELETE FROM PART_ORDER WHERE PART_ID = {0}
--#7@CPart.DeletePart DeleteRelatedPart: the relations of a part ({0}) to other parts
DELETE FROM PART_RELATED_ITEMS WHERE PART_ID = {0} OR RELATED_PART_ID = {0}
--#8@CPart.DeletePart GETPARTPLANTDETAILS: the plant rows of a part ({0}) whose attributes are removed with it ({1}: their object type)
SELECT PART_PLANT_ID, PART_ID, PLANT_ID FROM PART_PLANTS WHERE PART_ID = {0}
--#9@CPart.DeletePart GetSinglePartDetail: the part ({0}) to delete
SELECT * FROM PART_MASTER WHERE PART_ID = {0}
--#2@CPart.ValidateRevisePart PART_CONFIGURATION: the part configuration of the installation ({0}: the genealogy level of the part, when given)
SELECT * FROM CONFIG_PART
--#3@CPart.ValidateRevisePart PART_INFO: the part ({0}) with the code of its part type and of its genealogy level
SELECT * FROM (SELECT PM.*, PT.PART_TYPE_CODE, G.LEVEL_CODE FROM PART_MASTER PM LEFT JOIN PART_TYPE_MASTER PT ON PT.PART_TYPE_ID = PM.PART_TYPE_ID
    LEFT JOIN GENEALOGY G ON G.GENO_KEY = PM.GENO_KEY WHERE PM.PART_ID = {0}) PART_INFO
--#5@CPart.AttachDocument ValidateAttachDocument: the documents ({1}: 5,7,9) already attached to a part ({0})
SELECT PART_ID, IDOC_ID FROM PART_DOCUMENTS WHERE PART_ID = {0} AND IDOC_ID IN ({1})
--#6@CPart.AttachDocument ValidateAttachDocument: the documents ({0}: 5,7,9) that exist, with their status
SELECT IDOC_ID, DOC_NO, DOC_STATUS FROM DOC_INFO WHERE IDOC_ID IN ({0})
--#2003@CPart.AttachDocument DetachDocument: removes the link of document {1} to part {0}
DELETE FROM PART_DOCUMENTS WHERE PART_ID = {0} AND IDOC_ID = {1}
--#101 ORDER_GET_EXIST (ValidatePartProperties): the orders (projects) among the ids given ({0}: ORDER_ID, ...) that exist, one row each
SELECT ORDER_ID FROM ORDER_MASTER WHERE ORDER_ID IN ({0})
--#102 ORDER_GET_USAGE (ValidatePartProperties): the orders that use part {0} at internal revision {1} (its UsageInformation, PART_ORDER)
SELECT ORDER_ID FROM PART_ORDER WHERE PART_ID = {0} AND INT_REV_NO = {1}
--#13@CPart.ValidateAttachRelatedItem ValidateAttachRelatedItem: of the related parts {0} (ids), those of plant {1} (the signed-in user's, as the part's own edits ask), one row each
SELECT PART_ID FROM PART_MASTER WHERE PART_ID IN ({0}) AND coalesce(PLANT_ID, -1) = {1}
--#14@CPart.ValidateAttachRelatedItem ValidateAttachRelatedItem: the related parts {1} that part {0} has already
SELECT PART_ID, RELATED_PART_ID FROM PART_RELATED_ITEMS WHERE PART_ID = {0} AND RELATED_PART_ID IN ({1})
--#15@CPart.ValidateAttachRelatedItem ValidateAttachRelatedItem: for a part {1} to be related to part {0} as installed in it (relation type 1), part {1} has part {0} so already (a circle); {2} the plant
SELECT PART_ID FROM PART_RELATED_ITEMS WHERE PART_ID = {1} AND RELATED_PART_ID = {0} AND RELATION_TYPE = 1
--#25@CPart.ValidateAttachRelatedItem ValidateAttachRelatedItem: of the related parts {0} (ids), those neither revoked nor obsolete, one row each
SELECT PART_ID FROM PART_MASTER WHERE PART_ID IN ({0}) AND REVOKED_BY IS NULL AND OBSOLETED_BY IS NULL
--#2004@CPart.ValidateAttachRelatedItem DetachRelatedItem: removes the link of part {0} to related part {1} of relation type {2}
DELETE FROM PART_RELATED_ITEMS WHERE PART_ID = {0} AND RELATED_PART_ID = {1} AND RELATION_TYPE = {2}
