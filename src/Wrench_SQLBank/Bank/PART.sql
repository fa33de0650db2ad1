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
